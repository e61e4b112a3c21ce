/*
 * Manages sound channels keyed by integer IDs that Open hands out, each backed by an AudioPlayer
 * stored in channelMap. Awake loads loop points and the "SceneMixer" mixer, and Initialize creates
 * the parent object; Open depends on both, so they must run first. Play reads volume, enable flag
 * and voice ratio from ConfigData's sound config, then writes each channel's volume in decibels to
 * the mixer parameter named by its mixer id. Each Update decodes every player, advances elapsed
 * times and fades, and closes stopped auto-close channels. When a voice starts, other channels
 * duck through 0.25 s fades, and they are restored once no voice plays.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using DalraDor.File;
using DalraDor.Config;
using DalraDor.Sound;
using CatCoreFileUtility;


namespace DalraDor
{
    /// <summary>
    /// サウンドマネージャ
    /// </summary>
    public class AudioManager : SingletonMonoBehaviour<AudioManager>
    {

        /// <summary>
        /// Creates the parent GameObject only when it is missing, so repeated calls do not create
        /// duplicates. Then, if the mixer has a group matching "Effekseer", hands it to the
        /// Effekseer sound player. GetMixer reads audioMixer, so Awake must have loaded the mixer
        /// first.
        /// </summary>
        public void Initialize()
        {
            if (parentAudioSource == null)
            {
                parentAudioSource = new GameObject("AudioSource");
            }

            string mixerId = "Effekseer";
            AudioMixerGroup mixerGroup = GetMixer(mixerId);
            if (mixerGroup != null)
            {
                Effekseer.Internal.EffekseerSoundPlayer.Instance.SetMixer(mixerGroup);
            }
        }

        public AudioMixerGroup GetMixer(string name)
        {
            // Unity returns every group whose path matches the text, so several groups can come
            // back for one name.
            AudioMixerGroup[] mixerGroups = audioMixer.FindMatchingGroups(name);
            AudioMixerGroup mixerGroup = null;
            if(mixerGroups.Length > 0)
            {
                foreach(AudioMixerGroup mg in mixerGroups)
                {
                    // Of the matches, takes the first whose name is as long as the requested name.
                    // For "Effekseer" (9 chars), a group named "EffekseerSE" (11 chars) is
                    // skipped. The method returns null when nothing qualifies.
                    if (mg.name.Length == name.Length)
                    {
                        mixerGroup = mg;
                        break;
                    }
                }
            }
            return mixerGroup;
        }

        public bool IsSoundScriptName(string name)
        {
            // A name marks a script only when it is at least two characters long and starts with
            // '%'. "%intro" is a script, while a lone "%" is treated as an ordinary file name.
            if ((name.Length > 1) && (name[0] == '%'))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops the '%' marker, so "%intro" becomes "intro". Any other name comes back unchanged.
        /// </summary>
        public string GetScriptName(string name)
        {
            if (IsSoundScriptName(name))
            {
                name = name.Substring(1);
            }
            return name;
        }

        /// <summary>
        /// サウンドをオープン
        /// </summary>
        /// <param name="name">素材指定。波形素材ファイル名、もしくは音声を操作するスクリプトファイル名。</param>
        /// <param name="loop">ループ再生</param>
        /// <param name="label">波形素材ラベル。</param>
        /// <returns>再生ID。エラーの場合は0を返す</returns>
        public int Open(string label, string name, string mixerId, bool loop = false)
        {
            // The ID is taken before loading is tried, so a failed open still uses up a number.
            // IDs start at 1, which keeps 0 free as the failure value.
            int ret = nextID;
            nextID++;

            // 再生ノードを登録
            SoundNode sn = new SoundNode();
            sn.soundLabel = label;
            // soundName keeps the '%' prefix, because name is shortened only afterwards. Config
            // lookups in ApplyConfig and IsEnablePlay use this stored form.
            sn.soundName = name;

            // スクリプト名プレフィックスを確認して対象を絞り込む
            bool isScriptSound = false;
            if (IsSoundScriptName(name))
            {
                isScriptSound = true;
                name = GetScriptName(name);
            }
            // Every player shares this manager's soundFileManager and the loopPointList loaded in
            // Awake.
            sn.audioPlayer = new AudioPlayer(soundFileManager, loopPointList);
            sn.audioPlayer.SetAudioMixer(audioMixer, mixerId);
            // parentAudioSource is null until Initialize runs, and this line would then throw.
            sn.audioPlayer.SetParentGameObject(parentAudioSource.transform);
            // The object name joins the mixer id and the stripped name. For example, mixer id "X"
            // and name "%intro" give "X : intro".
            sn.audioPlayer.SetObjectName(mixerId + " : " + name);

            // サウンドを読み込む
            if (isScriptSound)
            {
                if (sn.audioPlayer.OpenFromScript(label, name) == false)
                {
                    // On failure, the node is never added to channelMap, so the caller gets 0 and
                    // nothing to close.
                    return 0;
                }
            }
            else
            {
                if (sn.audioPlayer.OpenFromSound(label, name, loop) == false)
                {
                    return 0;
                }
            }
            sn.audioPlayer.IsLoop = loop;


            sn.mixerID = mixerId;

            sn.channelID = ret;

            // The node must be registered before IsVoice runs, because IsVoice finds it by ID in
            // channelMap. The IDs only grow, so Add never meets an existing key.
            channelMap.Add(ret, sn);

            // This is the per-channel volume, which ApplyVolume multiplies by configVolume.
            // configVolume stays 0 until ApplyConfig runs in Play.
            sn.volume = 1.0f;

            sn.isVoice = IsVoice(ret);

            // Starts false so Update will not close a channel that is open but not yet played.
            // Play sets the real value.
            sn.autoClose = false;

            sn.preClose = false;

            sn.fade = false;

            return ret;
        }

        /// <summary>
        /// サウンドをクローズ
        /// </summary>
        /// <param name="id">再生ID</param>
        public void Close(int id)
        {
            // Stops the sound before disposing it. An unknown ID is ignored.
            Stop(id);
            if (channelMap.ContainsKey(id))
            {
                channelMap[id].audioPlayer.Dispose();
                channelMap.Remove(id);
            }
        }

        public void CloseAll()
        {
            // Every entry is stopped and disposed first and the map is cleared afterwards, because
            // removing entries while enumerating a Dictionary throws.
            foreach (var byteKeyValue in channelMap)
            {
                Stop(byteKeyValue.Key);
                byteKeyValue.Value.audioPlayer.Dispose();
            }
            channelMap.Clear();
        }

        /// <summary>
        /// サウンド再生
        /// </summary>
        /// <param name="id">再生ID</param>
        public bool Play(int id, bool autoclose = true)
        {
            // Returns false for an unknown ID, or when the config turns playback off for the
            // node's label and name.
            if (!channelMap.ContainsKey(id))
            {
                return false;
            }
            if (!IsEnablePlay(id))
            {
                return false;
            }
            SoundNode sn = channelMap[id];
            // Config must come before volume, because ApplyVolume multiplies by the configVolume
            // that ApplyConfig sets.
            ApplyConfig(sn);
            ApplyVolume(sn);
            sn.stopDelay = 1;
            if (sn.audioPlayer != null)
            {
                sn.audioPlayer.Play();
            }
            // When a voice starts, other channels duck right away. voicePlaying lets Update notice
            // the moment the last voice stops so it can restore them.
            if (sn.isVoice)
            {
                FadeVoicePlaying(true);
                voicePlaying = true;
            }
            // With the default true, Update closes and disposes the channel on the first frame it
            // is no longer playing.
            sn.autoClose = autoclose;
            sn.playElapsedTime = 0;

            return true;
        }

        /// <summary>
        /// サウンド停止
        /// </summary>
        /// <param name="id">再生ID</param>
        public void Stop(int id)
        {
            if (!channelMap.ContainsKey(id))
            {
                return;
            }
            SoundNode sn = channelMap[id];
            if (sn.audioPlayer != null)
            {
                sn.audioPlayer.Stop();
            }
        }

        /// <summary>
        /// 再生チェック
        /// </summary>
        /// <param name="id">再生ID</param>
        public bool IsPlay(int id)
        {
            if (!channelMap.ContainsKey(id))
            {
                return false;
            }
            SoundNode sn = channelMap[id];
            return IsPlay(sn);
        }
        bool IsPlay(SoundNode sn)
        {
            if (sn.audioPlayer != null)
            {
                if (sn.audioPlayer.IsPlay)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// ステータスを適用
        /// </summary>
        /// <param name="id">再生ID</param>
        /// <param name="soundStatus">サウンドステータス</param>
        public bool ApplyStatus(int id, global::DalraDor.Status.SoundStatus soundStatus)
        {
            // Only the volume is taken from the status. The result reports whether that volume
            // changed.
            bool ret = false;
            ret |= SetVolume(id, soundStatus.Volume);
            return ret;
        }

        /// <summary>
        /// 再生音量設定
        /// </summary>
        /// <param name="id">再生ID</param>
        /// <param name="vol">音量</param>
        public bool SetVolume(int id, float vol)
        {
            // Returns true only when the new value differs and was pushed to the mixer. Setting
            // the same value, or using an unknown ID, changes nothing and returns false.
            bool ret = false;
            if (channelMap.ContainsKey(id))
            {
                SoundNode sn = channelMap[id];
                if (sn.volume != vol)
                {
                    sn.volume = vol;
                    ApplyVolume(sn);
                    ret = true;
                }
            }

            return ret;
        }

        public float GetVolume(int id)
        {
            // Returns the per-channel volume without the config factor, or 0 for an unknown ID.
            float ret = 0;
            if (channelMap.ContainsKey(id))
            {
                ret = channelMap[id].volume;
            }
            return ret;
        }

        public float GetElapsedTime(int id)
        {
            if (!channelMap.ContainsKey(id))
            {
                return 0;
            }
            return channelMap[id].playElapsedTime;
        }

        void ApplyVolume(SoundNode sn)
        {
            // The effective volume is the channel volume times the config volume. For example, 0.5
            // × 0.8 = 0.4, which becomes about -8.0 dB on the mixer parameter named by mixerID.
            // Channels that share a mixer id write to the same parameter, so the last write wins.
            float vol = sn.volume * sn.configVolume;
            sn.realVolume = vol;
            if (sn.mixerID != null)
            {
                float decibel = VolumeToDecibel(vol);
                audioMixer.SetFloat(sn.mixerID, decibel);
            }
        }

        float VolumeToDecibel(float vol)
        {
            float decibel;
            if (vol > 0)
            {
                // 20*log10 of the volume: a volume of 0.5 gives about -6.0.
                decibel = 20.0f * Mathf.Log10(vol);
            }
            else
            {
                // Zero or negative volumes have no logarithm, so they map to -80 dB, the floor of
                // Unity's mixer range. Volumes above 1 give positive values, for example 2 gives
                // about +6 dB.
                decibel = -80;
            }

            return decibel;
        }

        float GetCurrentVolume(SoundNode sn)
        {
            // realVolume is the last value written to the mixer, including values partway through
            // a fade. A new fade therefore starts from where the sound actually is.
            return sn.realVolume;
        }

        void ApplyConfig(int id)
        {
            if (!channelMap.ContainsKey(id))
            {
                return;
            }
            SoundNode sn = channelMap[id];
            ApplyConfig(sn);
        }

        /// <summary>
        /// Re-reads config settings for every open channel.
        /// </summary>
        void ApplyConfig()
        {
            foreach (var byteKeyValue in channelMap)
            {
                SoundNode tmp = channelMap[byteKeyValue.Key];
                ApplyConfig(tmp);
            }
        }

        void ApplyConfig(SoundNode sn)
        {
            if (sn.audioPlayer == null)
            {
                return;
            }
            SoundConfig sc = SingletonClass<ConfigData>.Instance.Sound;
            // The label chosen by GetSoundLabel, together with the stored '%'-prefixed soundName,
            // is the key for all three config values.
            string label = GetSoundLabel(sn);
            sn.configVolume = sc.GetVolume(label, sn.soundName);
            sn.configEnablePlay = sc.GetFinalPlay(label, sn.soundName);
            sn.configVoicePlayingRatio = sc.GetVoicePlayingRatio(label, sn.soundName);
        }

        /// <summary>
        /// A non-empty label passed to Open takes priority. Otherwise the player's own soundLabel
        /// is used, and a missing player gives "".
        /// </summary>
        string GetSoundLabel(SoundNode sn)
        {
            if (!string.IsNullOrEmpty(sn.soundLabel))
            {
                return sn.soundLabel;
            }
            if (sn.audioPlayer == null)
            {
                return "";
            }
            return sn.audioPlayer.soundLabel;
        }

        bool IsEnablePlay(int id)
        {
            // An unknown ID counts as playable. Only a config result of false blocks playback.
            bool ret = true;
            if (channelMap.ContainsKey(id))
            {
                SoundNode sn = channelMap[id];
                string label = GetSoundLabel(sn);
                if (SingletonClass<ConfigData>.Instance.Sound.GetFinalPlay(label, sn.soundName) == false)
                {
                    ret = false;
                }
            }
            return ret;
        }

        bool IsVoice(int id)
        {
            bool ret = false;
            if (channelMap.ContainsKey(id))
            {
                // Open always sets audioPlayer before registering the node, so the player is
                // present here.
                ret = channelMap[id].audioPlayer.IsVoice;
            }
            return ret;
        }

        /// <summary>
        /// True as soon as any channel has a player that is both playing and a voice.
        /// </summary>
        bool IsVoicePlaying()
        {
            foreach (var chKeyValue in channelMap)
            {
                if ((chKeyValue.Value.audioPlayer != null)&&(chKeyValue.Value.audioPlayer.IsPlay )&& (chKeyValue.Value.audioPlayer.IsVoice))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For every channel whose final voice-playing ratio is not 1, starts a 0.25 s fade from
        /// its current real volume. With play true the fade goes to the normal volume times the
        /// adjusted ratio (ducking). With play false it goes back to the normal volume. Voice
        /// channels are included if their own ratio is not 1.
        /// </summary>
        void FadeVoicePlaying(bool play)
        {
            SoundConfig sc = SingletonClass<ConfigData>.Instance.Sound;
            foreach (var sn in channelMap.Values)
            {
                var label = GetSoundLabel(sn);
                float bgm = sc.GetVolume("bgm", null);
                float ratio = sc.GetFinalVoicePlayingRatio(label, sn.soundName);
                if (ratio != 1)
                {
                    // The ratio is divided by the BGM config volume because that is already
                    // applied on the mixer, for example 0.4 / 0.8 = 0.5. A BGM volume of 0 leaves
                    // the ratio undivided.
                    float newRatio = (bgm > 0) ? ratio / bgm : ratio;
                    // The adjusted ratio can come out at 1, for example ratio 0.8 with a BGM
                    // volume of 0.8. No fade starts then, even though the raw ratio was not 1.
                    if (newRatio != 1)
                    {
                        sn.fade = true;
                        sn.fadeStartVolume = GetCurrentVolume(sn);
                        // This target is the normal volume. For example, 1.0 × 0.8 = 0.8, which
                        // the ratio 0.5 above turns into 0.4 while ducking.
                        sn.fadeTargeVolume = sn.volume * sn.configVolume;
                        if (play)
                        {
                            sn.fadeTargeVolume *= newRatio;
                        }
                        sn.fadeTime = 0.25f;
                        sn.fadePassTime = 0;
                    }
                }
            }
        }

        /// <summary>
        /// ループ設定
        /// </summary>
        /// <param name="id">再生ID</param>
        /// <param name="enable">設定</param>
        public void Loop(int id, bool enable)
        {
            // Only changes the loop flag of a player that is already open. An unknown ID is
            // ignored.
            if (channelMap.ContainsKey(id))
            {
                SoundNode sn = channelMap[id];
                if (sn.audioPlayer != null)
                {
                    sn.audioPlayer.IsLoop = enable;
                }
            }
        }

        /// <summary>
        /// コンフィグのボリュームを適用する
        /// </summary>
        public void ApplyConfigVolume()
        {
            // For each label in the sound config whose node names a mixer parameter, writes that
            // label's volume in decibels to the parameter. Update calls this on its first frame.
            SoundConfig sc = SingletonClass<ConfigData>.Instance.Sound;
            List<string> labels = sc.GetLabelArray();
            if (labels != null)
            {
                foreach (var label in labels)
                {
                    var node = sc.SearchNode(label, null);
                    if ((node != null) && !string.IsNullOrEmpty(node.mixer))
                    {
                        float vol = sc.GetVolume(label, null);
                        float decibel = VolumeToDecibel(vol);
                        audioMixer.SetFloat(node.mixer, decibel);

                    }
                }
            }
        }

        /// <summary>
        /// Forwards to the player's Join. Nothing happens for an unknown ID.
        /// </summary>
        public void Join(int id)
        {
            if (channelMap.ContainsKey(id))
            {
                SoundNode sn = channelMap[id];
                if (sn.audioPlayer != null)
                {
                    sn.audioPlayer.Join();
                }
            }
        }

        void Awake()
        {
            // Loop points are read from "sound/LoopPoint.json" in the package.
            using (File.File file = SingletonClass<PackageManager>.Instance.SearchFile("sound/LoopPoint.json", true))
            {
                if (file != null)
                {
                    string jsonStr = file.ReadString();
                    if (jsonStr != null)
                    {
                        loopPointList = JsonUtility.FromJson<LoopPointList>(jsonStr);
                    }
                }
            }

            // A missing file or an unreadable string leaves an empty list, so Open always passes a
            // non-null list to its players.
            if (loopPointList == null)
            {
                loopPointList = new LoopPointList();
            }

            // GetMixer, ApplyVolume, ApplyConfigVolume and Update's fades all use this mixer.
            audioMixer = Resources.Load<AudioMixer>("SceneMixer");
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // Config volumes are pushed to the mixer once, on the first Update only.
            if (firstFrame)
            {
                ApplyConfigVolume();
                firstFrame = false;
            }

            // IDs to close are collected and closed after the loop, because Close removes entries
            // from channelMap, which cannot change during enumeration.
            List<int> nodes = null;
            foreach (var ch in channelMap)
            {
                SoundNode sn = ch.Value;
                // Every player is decoded with the frame's delta time, whether it is playing or
                // not.
                sn.audioPlayer.Decode(Time.deltaTime);
                if (IsPlay(sn))
                {
                    sn.playElapsedTime += Time.deltaTime;
                }

                if (sn.fade)
                {
                    sn.fadePassTime += Time.deltaTime;
                    // On the last step, the elapsed time is clamped to fadeTime so the ratio
                    // reaches exactly 1 and the exact target gets written. For example, with
                    // fadeTime 0.25 and 0.1 s passed, the ratio is 0.4 and a fade from 1.0 to 0.5
                    // gives 0.8.
                    if (sn.fadeTime <= sn.fadePassTime)
                    {
                        sn.fadePassTime = sn.fadeTime;
                        sn.fade = false;
                    }
                    float ratio = sn.fadePassTime / sn.fadeTime;
                    float vol = Mathf.Lerp(sn.fadeStartVolume, sn.fadeTargeVolume, ratio);
                    // realVolume is updated so that GetCurrentVolume, and any fade started later,
                    // begin from this value.
                    sn.realVolume = vol;
                    if (sn.mixerID != null)
                    {
                        float decibel = VolumeToDecibel(vol);
                        audioMixer.SetFloat(sn.mixerID, decibel);
                    }
                }


                // autoClose is set only by Play, so only channels that were played and have since
                // stopped are closed here.
                if (sn.autoClose)
                {
                    if (!IsPlay(sn))
                    {
                        sn.preClose = true;
                        if (nodes == null)
                        {
                            nodes = new List<int>();
                        }
                        nodes.Add(ch.Key);
                    }
                }
            }

            if (nodes != null)
            {
                foreach (var chKey in nodes)
                {
                    Close(chKey);
                }
                nodes.Clear();
            }

            // When the last voice stops, FadeVoicePlaying(false) fades ducked channels back to
            // their normal volume.
            if (voicePlaying)
            {
                if (!IsVoicePlaying())
                {
                    voicePlaying = false;

                    FadeVoicePlaying(false);
                }
            }
        }

        public AudioMixer audioMixer { get; private set; }

        SoundFileManager soundFileManager = new SoundFileManager();
        /// <summary>
        /// Keyed by the IDs that Open returns. Close and CloseAll remove entries and dispose their
        /// players.
        /// </summary>
        Dictionary<int, SoundNode> channelMap = new Dictionary<int, SoundNode>();
        int nextID = 1;
        LoopPointList loopPointList;
        bool firstFrame = true;
        /// <summary>
        /// Set in Play when a voice starts, and cleared in Update once no voice is playing.
        /// </summary>
        bool voicePlaying = false;

        /// <summary>
        /// Holds the playback state of one open channel.
        /// </summary>
        public class SoundNode
        {
            internal AudioPlayer audioPlayer;

            internal string soundLabel;
            internal string soundName;
            /// <summary>
            /// Volume set through the API, from 1 at Open. It is kept apart from the config volume.
            /// </summary>
            internal float volume;
            /// <summary>
            /// The volume last written to the mixer. It equals volume × configVolume except during
            /// a fade.
            /// </summary>
            internal float realVolume;
            internal bool isVoice;

            internal bool autoClose;
            internal bool preClose;

            /// <summary>
            /// Filled by ApplyConfig from the sound config for this node's label and name.
            /// </summary>
            internal float configVolume;
            internal bool configEnablePlay;
            internal float configVoicePlayingRatio;

            /// <summary>
            /// True while Update is interpolating from fadeStartVolume to fadeTargeVolume over
            /// fadeTime seconds.
            /// </summary>
            internal bool fade;
            internal float fadeStartVolume;
            internal float fadeTargeVolume;
            internal float fadeTime;
            internal float fadePassTime;

            internal float playElapsedTime;

            /// <summary>
            /// Name of the mixer parameter that receives this channel's volume in decibels.
            /// </summary>
            internal string mixerID;
            internal int channelID;

            internal float stopDelay;
        }

        /// <summary>
        /// Created by Initialize. Every player's object is parented under its transform.
        /// </summary>
        GameObject parentAudioSource;
    }
}
