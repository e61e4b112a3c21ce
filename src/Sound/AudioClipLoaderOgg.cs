using System;
using System.Collections.Generic;
using System.IO;
using NVorbis;
using UnityEngine;

namespace DalraDor.Sound
{
	/// <summary>
	/// Decodes a whole Ogg Vorbis file through NVorbis when it is made, and feeds the decoded
	/// samples to its AudioClip. Used for short sounds such as the Effekseer effect sounds.
	/// </summary>
	public class AudioClipLoaderOgg : AudioClipLoader
	{
		string audioName;
		/// <summary>
		/// Every sample of the file, channels interleaved.
		/// </summary>
		float[] samples;
		int channels;
		int frequency;
		/// <summary>
		/// The clip's read position in sample frames.
		/// </summary>
		int position;

		public AudioClipLoaderOgg(byte[] data, string name)
		{
			audioName = name;
			if (data == null)
			{
				return;
			}
			try
			{
				using (var reader = new VorbisReader(new MemoryStream(data), true))
				{
					channels = reader.Channels;
					frequency = reader.SampleRate;
					// TotalSamples can be short of the real length, so the samples are read in
					// blocks until the decoder gives no more.
					var all = new List<float>();
					float[] block = new float[4096 * channels];
					int count;
					while ((count = reader.ReadSamples(block, 0, block.Length)) > 0)
					{
						for (int i = 0; i < count; ++i)
						{
							all.Add(block[i]);
						}
					}
					samples = all.ToArray();
				}
			}
			catch (Exception e)
			{
				// A file that cannot be decoded leaves the loader without a clip.
				UnityEngine.Debug.Log("Error : VorbisReader : " + e.Message);
				samples = null;
				return;
			}
			MakeAudioClip();
		}

		AudioClipLoaderOgg(AudioClipLoaderOgg src)
		{
			audioName = src.audioName;
			samples = src.samples;
			channels = src.channels;
			frequency = src.frequency;
			IsLoop = src.IsLoop;
			MakeAudioClip();
		}

		void MakeAudioClip()
		{
			// Everything is decoded already, so the clip is complete from the start.
			IsLoadedAllData = true;
			audioClip = AudioClip.Create(audioName, samples.Length / channels, channels, frequency, false, ReaderCallback, PositionCallback);
		}

		void ReaderCallback(float[] buffer)
		{
			if (samples == null)
			{
				Array.Clear(buffer, 0, buffer.Length);
				return;
			}
			int offset = position * channels;
			int count = Math.Max(0, Math.Min(buffer.Length, samples.Length - offset));
			Array.Copy(samples, offset, buffer, 0, count);
			// Past the end the clip is silent.
			Array.Clear(buffer, count, buffer.Length - count);
			position += count / channels;
		}

		void PositionCallback(int newPosition)
		{
			position = newPosition;
		}

		public override void Dispose()
		{
			samples = null;
			audioClip = null;
		}

		/// <summary>
		/// Shares the decoded samples; the copy has its own clip and position.
		/// </summary>
		public override AudioClipLoader Duplicate()
		{
			if (samples == null)
			{
				return null;
			}
			return new AudioClipLoaderOgg(this);
		}
	}
}
