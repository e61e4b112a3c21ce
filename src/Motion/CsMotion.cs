using System;
using System.Globalization;
using System.IO;
using DalraDor.File;
using DalraDor.Status;
using ProtoBuf;
using UnityEngine;

namespace DalraDor.Motion
{
	/// <summary>
	/// モーション: a tween of a visual status over time. Times are in milliseconds. The first
	/// version of each motion saves itself with protobuf-net (Serialize(Stream)); the Motion_m2*
	/// versions, which the motion table creates, save through SerializeBuffer.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(100, typeof(CsMotionOneShot))]
	[ProtoInclude(101, typeof(CsMotionOneShot_ascale))]
	public abstract class CsMotion
	{
		protected const string strStartPosition = "StartPosition";
		protected const string strEndPosition = "EndPosition";
		protected const string strDeltaPosition = "DeltaPosition";
		protected const string strPosition = "Position";
		protected const string strStartRotate = "StartRotate";
		protected const string strEndRotate = "EndRotate";
		protected const string strDeltaRotate = "DeltaRotate";
		protected const string strStartScale = "StartScale";
		protected const string strEndScale = "EndScale";
		protected const string strDeltaScale = "DeltaScale";
		protected const string strStartAlpha = "StartAlpha";
		protected const string strEndAlpha = "EndAlpha";
		protected const string strStartColor = "StartColor";
		protected const string strEndColor = "EndColor";

		[ProtoMember(1)]
		protected float NowTime;
		[ProtoMember(2)]
		protected float EndTime;
		[ProtoMember(3)]
		private bool continuation;
		[ProtoMember(4)]
		private bool isEnd;

		protected CommonVisualStatusSet TargetStatusSet;

		/// <summary>
		/// The status the motion changes.
		/// </summary>
		protected CommonVisualStatus TargetStatus { get { return TargetStatusSet.Now; } }

		/// <summary>
		/// False for a motion that keeps running past its end point (the ...p motions).
		/// </summary>
		public bool TerminateOnEndPoint
		{
			get { return !continuation; }
			protected set { continuation = !value; }
		}

		public bool IsContinuation { get { return continuation; } }
		public bool IsEnd { get { return isEnd; } }

		/// <summary>
		/// False when the parameters were refused.
		/// </summary>
		public bool IsValid { get; private set; } = true;

		/// <summary>
		/// True for the Motion_m2* versions, which save through SerializeBuffer.
		/// </summary>
		protected virtual bool IsSerializeBuffer { get { return false; } }

		protected CsMotion()
		{
		}

		protected CsMotion(CommonVisualStatusSet status, string[] param)
		{
			TargetStatusSet = status;
			IsValid = Initialize(param);
		}

		protected virtual bool Initialize(string[] param)
		{
			return true;
		}

		protected abstract void Lerp(float nowTime);

		public void ChangeTargetStatus(CommonVisualStatusSet status)
		{
			TargetStatusSet = status;
		}

		/// <summary>
		/// Advances the motion. A one-shot motion is set to its end point and ends once the time
		/// is reached; a continuing one keeps going.
		/// </summary>
		public void Update(float deltaTime)
		{
			if (isEnd)
			{
				return;
			}
			NowTime += deltaTime;
			if (NowTime >= EndTime && !continuation)
			{
				Lerp(EndTime);
				isEnd = true;
				return;
			}
			Lerp(NowTime);
		}

		/// <summary>
		/// Ends the motion at its end point.
		/// </summary>
		public void Terminate()
		{
			if (isEnd)
			{
				return;
			}
			NowTime = EndTime;
			Lerp(EndTime);
			isEnd = true;
		}

		public CsMotion Clone()
		{
			return (CsMotion)MemberwiseClone();
		}

		public bool IsSave()
		{
			return true;
		}

		#region パラメータ

		/// <summary>
		/// A time in milliseconds; false when it is not a number or negative.
		/// </summary>
		protected bool CalculateParamTime(string param, out float time)
		{
			if (float.TryParse(param, NumberStyles.Float, CultureInfo.InvariantCulture, out time) && time >= 0)
			{
				return true;
			}
			time = 0;
			return false;
		}

		/// <summary>
		/// A missing value, an empty one or "@" keeps the current value.
		/// </summary>
		private static bool TryGetParam(string[] param, int index, out float value)
		{
			value = 0;
			if (index >= param.Length || string.IsNullOrEmpty(param[index]) || param[index] == "@")
			{
				return false;
			}
			return float.TryParse(param[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		protected byte CalculateParamByteAt(byte value, string param)
		{
			if (TryGetParam(new[] { param }, 0, out float v))
			{
				return (byte)Math.Clamp(v, 0, 255);
			}
			return value;
		}

		protected Vector3 GetParamVector3(Vector3 value, string[] param, int index, int count)
		{
			return GetParam3(value, param, index, count, 1.0f);
		}

		/// <summary>
		/// Values in percent: 100 is 1.
		/// </summary>
		protected Vector3 GetParamPercent3(Vector3 value, string[] param, int index, int count)
		{
			return GetParam3(value, param, index, count, 0.01f);
		}

		private static Vector3 GetParam3(Vector3 value, string[] param, int index, int count, float unit)
		{
			float[] v = { value.x, value.y, value.z };
			for (int i = 0; i < count && i < 3; i++)
			{
				if (TryGetParam(param, index + i, out float p))
				{
					v[i] = p * unit;
				}
			}
			return new Vector3(v[0], v[1], v[2]);
		}

		/// <summary>
		/// Channels r, g, b, a in that order, 0 to 255.
		/// </summary>
		protected Color32 GetParamColor32(Color32 value, string[] param, int index, int count)
		{
			byte[] c = { value.r, value.g, value.b, value.a };
			for (int i = 0; i < count && i < 4; i++)
			{
				if (TryGetParam(param, index + i, out float v))
				{
					c[i] = (byte)Math.Clamp(v, 0, 255);
				}
			}
			return new Color32(c[0], c[1], c[2], c[3]);
		}

		#endregion

		#region セーブ、ロード

		public byte[] Serialize()
		{
			if (IsSerializeBuffer)
			{
				var buffer = new SerializeBuffer();
				Serialize(buffer);
				return buffer.ToArray();
			}
			using (var stream = new MemoryStream())
			{
				Serialize(stream);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Returns the loaded motion (this one for the SerializeBuffer versions), or null when the
		/// data cannot be read. The target status is set by the owner afterwards.
		/// </summary>
		public CsMotion Deserialize(byte[] data)
		{
			try
			{
				if (IsSerializeBuffer)
				{
					Deserialize(new SerializeBuffer(data));
					return this;
				}
				using (var stream = new MemoryStream(data))
				{
					return Deserialize(stream);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public bool DebugDeserialize(byte[] data, SaveDebugText text)
		{
			try
			{
				if (IsSerializeBuffer)
				{
					DebugDeserialize(new SerializeBuffer(data), text);
					return true;
				}
				using (var stream = new MemoryStream(data))
				{
					var motion = Deserialize(stream);
					if (motion == null)
					{
						return false;
					}
					text.Add($"NowTime : {motion.NowTime}");
					text.Add($"EndTime : {motion.EndTime}");
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		protected virtual void Serialize(Stream stream)
		{
			Serializer.Serialize(stream, this);
		}

		protected virtual CsMotion Deserialize(Stream stream)
		{
			return Serializer.Deserialize<CsMotion>(stream);
		}

		/// <summary>
		/// The write order is NowTime, EndTime, continuation, end; overrides write their fields
		/// after these.
		/// </summary>
		protected virtual void Serialize(SerializeBuffer buffer)
		{
			buffer.Write(NowTime);
			buffer.Write(EndTime);
			buffer.Write(continuation ? 1 : 0);
			buffer.Write(isEnd ? 1 : 0);
		}

		protected virtual void Deserialize(SerializeBuffer buffer)
		{
			NowTime = buffer.Read<float>();
			EndTime = buffer.Read<float>();
			continuation = buffer.Read<int>() != 0;
			isEnd = buffer.Read<int>() != 0;
		}

		protected virtual void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			text.Add($"NowTime : {buffer.Read<float>()}");
			text.Add($"EndTime : {buffer.Read<float>()}");
			text.Add($"Continuation : {buffer.Read<int>() != 0}");
			text.Add($"End : {buffer.Read<int>() != 0}");
		}

		#endregion
	}
}
