/*
 * Keeps a pending and an applied copy of a visual state and reports, field by field, which pending
 * values must be pushed out. A consumer calls the GetUpdate methods, applies each value that
 * returns true, then calls Update so the pending state becomes the applied one. Forced updates
 * make every getter return true until that Update. The set also saves, loads and prints its
 * pending state through the save buffer, and subclasses pick the status type through CreateStatus.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;

namespace DalraDor.Status
{
	/// <summary>
	/// 表示状態のセット: newVisualStatus is the state being set (Now), oldVisualStatus the state
	/// last applied. GetUpdate* hand out the new value and tell whether it differs from the old
	/// one; Update makes the new state the applied one.
	/// </summary>
	public class CommonVisualStatusSet : ISaveData
	{
		public string Name { get; set; }

		public CommonVisualStatus newVisualStatus { get; private set; }
		public CommonVisualStatus oldVisualStatus { get; private set; }
		public CommonVisualStatus Now { get { return newVisualStatus; } }
		public CommonVisualStatus Old { get { return oldVisualStatus; } }

		public bool IsPosition3D { get; set; }

		/// <summary>
		/// Starts true so that a new set reports every value once, even though both copies hold the
		/// same defaults.
		/// </summary>
		private bool isForcedUpdate = true;

		/// <summary>
		/// CreateStatus is virtual and called here, so a subclass override runs before the subclass
		/// constructor body.
		/// </summary>
		public CommonVisualStatusSet()
		{
			newVisualStatus = CreateStatus();
			oldVisualStatus = CreateStatus();
		}

		protected virtual CommonVisualStatus CreateStatus()
		{
			return new CommonVisualStatus();
		}

		/// <summary>
		/// True once after ForcedUpdate or SetUpdate, until the next Update.
		/// </summary>
		public bool IsForcedUpdate { get { return isForcedUpdate || newVisualStatus.IsUpdate; } }

		public void ForcedUpdate()
		{
			isForcedUpdate = true;
		}

		/// <summary>
		/// The new state becomes the applied one.
		/// </summary>
		public void Update()
		{
			// Copy moves values but not the IsUpdate flag, so only the new state's flag needs
			// clearing.
			oldVisualStatus.Copy(newVisualStatus);
			newVisualStatus.ResetUpdate();
			isForcedUpdate = false;
		}

		public virtual void SetDefault()
		{
			// Both copies get identical defaults, so without the forced flag nothing would be
			// reported as changed.
			newVisualStatus.Clear();
			oldVisualStatus.Clear();
			isForcedUpdate = true;
		}

		public virtual void Clear()
		{
			SetDefault();
		}

		public virtual void Copy(CommonVisualStatusSet src)
		{
			newVisualStatus.Copy(src.newVisualStatus);
			oldVisualStatus.Copy(src.oldVisualStatus);
			IsPosition3D = src.IsPosition3D;
			// Forces a full resend, since the copied old state says nothing about what this set's
			// own target last received.
			isForcedUpdate = true;
		}

		/// <summary>
		/// Takes the other set's current state as this set's state, to be applied at the next
		/// update.
		/// </summary>
		public void CopyDefault(CommonVisualStatusSet src)
		{
			newVisualStatus.Copy(src.newVisualStatus);
			isForcedUpdate = true;
		}

		public bool GetUpdatePosition(out Vector3 value) { return GetUpdate(newVisualStatus.Position, oldVisualStatus.Position, out value); }
		public bool GetUpdateShift(out Vector3 value) { return GetUpdate(newVisualStatus.Shift, oldVisualStatus.Shift, out value); }
		public bool GetUpdateAnchor(out Vector3 value) { return GetUpdate(newVisualStatus.Anchor, oldVisualStatus.Anchor, out value); }
		public bool GetUpdateRotate(out Vector3 value) { return GetUpdate(newVisualStatus.Rotate, oldVisualStatus.Rotate, out value); }
		public bool GetUpdateScale(out Vector3 value) { return GetUpdate(newVisualStatus.Scale, oldVisualStatus.Scale, out value); }

		private bool GetUpdate(Vector3 now, Vector3 old, out Vector3 value)
		{
			value = now;
			// Unity's Vector3 inequality is approximate, so very small float drift does not count
			// as a change.
			return IsForcedUpdate || now != old;
		}

		public bool GetUpdateColor(out Color32 value)
		{
			value = newVisualStatus.Color;
			var old = oldVisualStatus.Color;
			// Compares the channels one by one; alpha changing from 255 to 254 alone counts as a
			// change.
			return IsForcedUpdate || value.r != old.r || value.g != old.g || value.b != old.b || value.a != old.a;
		}

		public bool GetUpdateTone(out Color value)
		{
			value = newVisualStatus.Tone;
			return IsForcedUpdate || value != oldVisualStatus.Tone;
		}

		public bool GetUpdateDisplay(out bool value)
		{
			value = newVisualStatus.IsDisplay;
			return IsForcedUpdate || value != oldVisualStatus.IsDisplay;
		}

		#region セーブ、ロード

		private const string strPosition = "position";
		private const string strShift = "shift";
		private const string strAnchor = "anchor";
		private const string strRotate = "rotate";
		private const string strScale = "scale";
		private const string strColor = "color";
		private const string strTone = "tone";
		private const string strDisplay = "display";

		public virtual void OnSaveData(SaveBuffer saveBuffer)
		{
			var s = newVisualStatus;
			// Only the pending state is saved: vectors go through ToArray and the serializer,
			// colour as its own array, and tone as four floats in r, g, b, a order.
			saveBuffer[strPosition] = SaveBuffer.ObjectToByteArray(s.Position.ToArray());
			saveBuffer[strShift] = SaveBuffer.ObjectToByteArray(s.Shift.ToArray());
			saveBuffer[strAnchor] = SaveBuffer.ObjectToByteArray(s.Anchor.ToArray());
			saveBuffer[strRotate] = SaveBuffer.ObjectToByteArray(s.Rotate.ToArray());
			saveBuffer[strScale] = SaveBuffer.ObjectToByteArray(s.Scale.ToArray());
			saveBuffer[strColor] = s.Color.ToArray();
			saveBuffer[strTone] = SaveBuffer.ObjectToByteArray(new float[] { s.Tone.r, s.Tone.g, s.Tone.b, s.Tone.a });
			saveBuffer.SetBool(strDisplay, s.IsDisplay);
		}

		public virtual bool OnLoadData(SaveBuffer saveBuffer)
		{
			var s = newVisualStatus;
			// A key missing from the buffer keeps the current value; display is read without that
			// check.
			s.Position = ReadVector(saveBuffer, strPosition, s.Position);
			s.Shift = ReadVector(saveBuffer, strShift, s.Shift);
			s.Anchor = ReadVector(saveBuffer, strAnchor, s.Anchor);
			s.Rotate = ReadVector(saveBuffer, strRotate, s.Rotate);
			s.Scale = ReadVector(saveBuffer, strScale, s.Scale);
			var color = saveBuffer[strColor];
			if (color != null)
			{
				s.Color = new Color32().FromArray(color);
			}
			var tone = saveBuffer[strTone];
			if (tone != null)
			{
				var t = SaveBuffer.ObjectFromByteArray<float[]>(tone);
				// Reads four floats in the r, g, b, a order that OnSaveData writes.
				s.Tone = new Color(t[0], t[1], t[2], t[3]);
			}
			s.IsDisplay = saveBuffer.GetBool(strDisplay);
			// Only the pending state changed, so forcing makes the next pass apply every loaded
			// value.
			ForcedUpdate();
			return true;
		}

		private static Vector3 ReadVector(SaveBuffer saveBuffer, string key, Vector3 value)
		{
			var data = saveBuffer[key];
			if (data == null)
			{
				return value;
			}
			return new Vector3().FromArray(SaveBuffer.ObjectFromByteArray<float[]>(data));
		}

		public virtual void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
		{
			// Loads into a separate set so that printing does not change this set's state.
			var set = new CommonVisualStatusSet();
			set.OnLoadData(saveBuffer);
			var s = set.newVisualStatus;
			text.Add("[VisualStatus]");
			text.Add($"{strPosition} : {s.Position}");
			text.Add($"{strShift} : {s.Shift}");
			text.Add($"{strAnchor} : {s.Anchor}");
			text.Add($"{strRotate} : {s.Rotate}");
			text.Add($"{strScale} : {s.Scale}");
			text.Add($"{strColor} : {s.Color}");
			text.Add($"{strTone} : {s.Tone}");
			text.Add($"{strDisplay} : {s.IsDisplay}");
		}

		public virtual List<string> GetSavePackKeys()
		{
			// The same eight keys that OnSaveData writes; keep the two lists in step.
			return new List<string> { strPosition, strShift, strAnchor, strRotate, strScale, strColor, strTone, strDisplay };
		}

		public virtual bool OnAfterLoad()
		{
			return true;
		}

		#endregion
	}
}
