/*
 * Streams an Ogg Vorbis source into a Unity AudioClip that can repeat a section without gaps. The
 * constructor stores the loop bounds and builds a streamed clip whose read and position callbacks
 * drive an NVorbis decoder. The clip length is set very large, so looping is left to the read
 * callback: each read copies decoded samples up to the loop end, seeks back to the intro point and
 * keeps filling the same buffer. Dispose releases the decoder and the stream.
 */
using System;
using System.IO;
using UnityEngine;
using NVorbis;

namespace DalraDor.Sound
{
	class AudioClipLoaderOggLoop : AudioClipLoader
	{
		Stream dataStream;
		VorbisReader vorbisReader;
		/// <summary>
		/// Decoder position in sample frames (per channel). ReaderCallback measures the distance to
		/// loopingSamples from it, and PositionCallback sets it.
		/// </summary>
		long currentSamples;
		bool isLoop;
		public override bool IsLoop
		{
			get
			{
				return isLoop;
			}
			set
			{
				if (isLoop != value)
				{
					isLoop = value;
					if (isLoop)
					{
						// Turning looping on restores the bounds kept in the tmp fields. Turning
						// it off moves the end to the last sample, so playback runs to the end of
						// the stream.
						introSamples = tmpIntroSamples;
						loopingSamples = tmpLoopingSamples;
					}
					else
					{
						loopingSamples = (long)vorbisReader.TotalSamples;
					}
					UnityEngine.Debug.Log(string.Format("loop {0}", isLoop));
				}
			}
		}

		string audioName = "";
		float introBoundary = -1.0f;
		float loopingBoundary = -1.0f;
		long introSamples = -1;				// イントロサンプル
		long loopingSamples = -1;       // ループポイント
		/// <summary>
		/// Copies of the sample bounds that are not cleared, kept so IsLoop can switch looping back
		/// on after it was off.
		/// </summary>
		long tmpIntroSamples = -1;			// イントロサンプル
		long tmpLoopingSamples = -1;       // ループポイント

		/// <summary>
		/// Length of the streamed clip in sample frames. ReaderCallback counts delivered frames
		/// against it to tell when the clip reaches its own length.
		/// </summary>
		const uint loopingSampleSize = int.MaxValue;	// VIBRATIONIN02.ogg対応
		uint loadedSampleSize;
		/// <summary>
		/// Set when the delivered count reaches loopingSampleSize while looping, so the next
		/// PositionCallback leaves the decoder where it is.
		/// </summary>
		bool skipSetPosition;

		//----------------------------------------------
		public AudioClipLoaderOggLoop(byte[] data, string name, float intro, float looping, int introsample, int loopingsample, bool loop)
		{
			dataStream = new MemoryStream(data);
			audioName = name;
			introBoundary = intro;
			loopingBoundary = looping;
			introSamples = introsample;
			loopingSamples = loopingsample;
			tmpIntroSamples = introsample;
			tmpLoopingSamples = loopingsample;

			// A negative time boundary means none. Without an intro point a loop restarts at
			// sample 0; a missing loop point is filled in with the stream's end by MakeAudioClip.
			if (introBoundary < 0.0f)
			{
				introSamples = -1;
			}
			if (loopingBoundary < 0.0f)
			{
				loopingSamples = -1;
			}

			// ループさせるならtrue
			isLoop = loop;

			// デバッグ用
			UnityEngine.Debug.Log(string.Format("Load {0} loop {1}", name, loop));
			audioClip = MakeAudioClip();
		}

		//----------------------------------------------
		public AudioClipLoaderOggLoop(Stream stream, string name, float intro, float looping, int introsample, int loopingsample, bool loop)
		{
			dataStream = stream;
			audioName = name;
			introBoundary = intro;
			loopingBoundary = looping;
			introSamples = introsample;
			loopingSamples = loopingsample;
			tmpIntroSamples = introsample;
			tmpLoopingSamples = loopingsample;

			if (introBoundary < 0.0f)
			{
				introSamples = -1;
			}
			if (loopingBoundary < 0.0f)
			{
				loopingSamples = -1;
			}

			// ループさせるならtrue
			isLoop = loop;

			// デバッグ用
			UnityEngine.Debug.Log(string.Format("Load {0} loop {1}", name, loop));
			audioClip = MakeAudioClip();
		}

		//----------------------------------------------
		public override void Dispose()
		{
			if (vorbisReader != null)
			{
				vorbisReader.Dispose();
				vorbisReader = null;
			}

			if (dataStream != null)
			{
				dataStream.Dispose();
				dataStream = null;
			}
		}

		//----------------------------------------------
		AudioClip MakeAudioClip()
		{
			if (dataStream == null) return null;

			try
			{
				// If the decoder cannot be created, the loader keeps a null clip and no decoder.
				vorbisReader = new VorbisReader(dataStream, false);
			}
			catch (Exception e)
			{
				vorbisReader = null;
				UnityEngine.Debug.Log("Error : VorbisReader : " + e.Message);
				return null;
			}

			bool stream = true;

			if (loopingBoundary < 0.0f)
			{
				loopingBoundary = (float)vorbisReader.TotalTime.TotalSeconds;
				loopingSamples = vorbisReader.TotalSamples;
				tmpLoopingSamples = loopingSamples;
			}
			// A one-shot plays the whole stream once, from 0 to the last sample.
			if (!isLoop)
			{
				introSamples = 0;
				loopingSamples = vorbisReader.TotalSamples;
			}

			IsLoadedAllData = false;

			loadedSampleSize = 0;
			skipSetPosition = false;

			// With stream set to true, Unity pulls data through ReaderCallback in blocks instead
			// of holding all samples.
			return AudioClip.Create(audioName, (int)loopingSampleSize, vorbisReader.Channels, vorbisReader.SampleRate, stream, ReaderCallback, PositionCallback);
		}

		//----------------------------------------------
		// AudioClipがデータを要求するとコールされる
		// loopSamplesの最後に到達したら頭に戻す処理を記述すると実現できる
		void ReaderCallback(float[] buffer)
		{
			if (vorbisReader != null)
			{
				int readOffset = 0;
				if (IsLoadedAllData == false)
				{
					// Buffers are interleaved, so counts here are in floats: frames left to the
					// loop end times channels. For example, stereo with loopingSamples 1000 and
					// currentSamples 990 gives 20.
					int nonReadSize = (int)(loopingSamples - currentSamples) * vorbisReader.Channels;
					int bufferSamples = buffer.Length;		// チャンネル数込み
					while(bufferSamples > 0 && IsLoadedAllData == false)
					{
						// 読み込むデータサイズ: the space left in the buffer, up to the loop end
						int requestSize = bufferSamples;
						if (requestSize > nonReadSize)
						{
							requestSize = nonReadSize;
						}
						int readSize = 0;
						if (nonReadSize > 0)
						{
							readSize = vorbisReader.ReadSamples(buffer, readOffset, requestSize);
						}
						long position = vorbisReader.DecodedPosition;

						// Reaching the loop end, or reading nothing at the end of the stream, ends
						// the section. In the example with introSamples 200, 20 floats are read
						// and the decoder stands at 1000. currentSamples becomes 200 + (1000 -
						// 1000) = 200, leaving 1600 floats before the next loop end. Any overshoot
						// past the loop point is carried past the intro point.
						if (readSize >= nonReadSize || readSize <= 0)
						{
							// ループ判断
							if (isLoop)
							{
								currentSamples = 0;
								if (introSamples != -1)
								{
									currentSamples = introSamples + (vorbisReader.DecodedPosition - loopingSamples);
								}

								vorbisReader.DecodedPosition = currentSamples;
								nonReadSize = (int)(loopingSamples - currentSamples) * vorbisReader.Channels;
							}
							else
							{
								// Without looping, reading stops for good, and later calls only
								// write silence.
								IsLoadedAllData = true;
							}
						}
						else
						{
							currentSamples += readSize / vorbisReader.Channels;
							nonReadSize -= readSize;
						}

						bufferSamples -= readSize;
						readOffset += readSize;

						// Counts delivered frames. While looping, a count at the clip length makes
						// the next position callback leave the decoder alone.
						loadedSampleSize += (uint)(readSize / vorbisReader.Channels);
						if (loadedSampleSize >= loopingSampleSize)
						{
							if (isLoop)
							{
								skipSetPosition = true;
							}
							loadedSampleSize = 0;
						}
					}
				}

				// 足りない分をゼロクリア
				for (int i=readOffset; i<buffer.Length; ++i)
				{
					buffer[i] = 0.0f;
				}
			}
		}

		//----------------------------------------------
		void PositionCallback(int position)
		{
			// A clip position maps straight to a decoder sample. The skip flag holds for only one
			// call. The decoder is not moved to where it already is: NVorbis cannot seek before it
			// has read a data page, as at the first Play.
			if (!skipSetPosition)
			{
				// 再生カーソルを書き換えます
				if (vorbisReader != null && vorbisReader.DecodedPosition != position)
				{
					vorbisReader.DecodedPosition = position;
				}
				// The next ReaderCallback measures the remaining distance to the loop end from
				// this value.
				currentSamples = position;
			}
			skipSetPosition = false;
		}
		
		//------------------------------------------
		public override AudioClipLoader Duplicate()
		{
			return null;
		}
	}
}
