using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using DalraDor.Value;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// The objects of one script player: made from the DEFINE blocks ("TYPE name[count]" or
	/// "TYPE name"), set up from the OBJECT blocks, looked up by name and index, and stepped each
	/// frame. objectID is the creation order, so the background button made first is 0 and every
	/// later object reports a non-zero ID in _CLICK_L_.
	/// </summary>
	public class FeScriptObjectManager
	{
		public FeScriptPlayer scriptPlayer { get; private set; }

		/// <summary>
		/// Every object in creation order; InitializeObject and the updates go through them in
		/// this order, so a plane defined first is built before the images that link to it.
		/// </summary>
		private readonly List<FeScriptObject> objects = new List<FeScriptObject>();
		private readonly Dictionary<string, List<FeScriptObject>> objectNames = new Dictionary<string, List<FeScriptObject>>();

		/// <summary>
		/// Heads of the OBJECT block being read; column 0 is the object's name.
		/// </summary>
		private List<FeScriptObject.InitializeHead> initializeHead = new List<FeScriptObject.InitializeHead>();
		private readonly Dictionary<FeScriptObject, List<FeScriptObject.InitializeHead>> objectHeads = new Dictionary<FeScriptObject, List<FeScriptObject.InitializeHead>>();
		private readonly Dictionary<FeScriptObject, List<FeScriptObject.InitializeParam>> objectParams = new Dictionary<FeScriptObject, List<FeScriptObject.InitializeParam>>();

		private static readonly char[] objectSeparator = new char[] { '[', ']' };
		private static readonly char[] valueSeparator = new char[] { ',' };

		public FeScriptObjectManager(FeScriptPlayer player)
		{
			this.scriptPlayer = player;
		}

		/// <summary>
		/// A DEFINE line: type is an ObjectType name (any case), name is "name[count]" or "name"
		/// for one object. An unknown type or a name defined before is refused.
		/// </summary>
		public bool CreateObject(string type, string name)
		{
			FeScriptObject.ObjectType objectType;
			int number;
			if (int.TryParse(type, out number) || Enum.TryParse(type, true, out objectType) == false)
			{
				Debug.LogError("FeScript: unknown object type " + type + " (" + name + ")");
				return false;
			}

			int count = 1;
			var list = name.Split(objectSeparator, StringSplitOptions.RemoveEmptyEntries);
			if (list.Length == 0)
			{
				return false;
			}
			if (list.Length > 1 && int.TryParse(list[1], out count) == false)
			{
				Debug.LogError("FeScript: bad object count " + name);
				return false;
			}
			return CreateObject(objectType, list[0], count);
		}

		public bool CreateObject(FeScriptObject.ObjectType type, string name, int count)
		{
			if (count <= 0 || objectNames.ContainsKey(name))
			{
				Debug.LogError("FeScript: object " + name + " cannot be defined");
				return false;
			}

			var list = new List<FeScriptObject>();
			for (int n = 0; n < count; n++)
			{
				FeScriptObject obj = NewObject(type, objects.Count);
				if (obj == null)
				{
					Debug.LogError("FeScript: object type " + type + " has no class (" + name + ")");
					return false;
				}
				obj.SetObjectName(name, n);
				objects.Add(obj);
				list.Add(obj);
			}
			objectNames.Add(name, list);
			return true;
		}

		private FeScriptObject NewObject(FeScriptObject.ObjectType type, int id)
		{
			switch (type)
			{
				case FeScriptObject.ObjectType.IMAGE: return new FeScriptObjectImage(this, id);
				case FeScriptObject.ObjectType.DIFIMAGE: return new FeScriptObjectDifImage(this, id);
				case FeScriptObject.ObjectType.CPLANE: return new FeScriptObjectCPlane(this, id);
				case FeScriptObject.ObjectType.PLANE: return new FeScriptObjectPlane(this, id);
				case FeScriptObject.ObjectType.M2PLANE: return new FeScriptObjectM2Plane(this, id);
				case FeScriptObject.ObjectType.EFKPLANE: return new FeScriptObjectEfkPlane(this, id);
				case FeScriptObject.ObjectType.BUTTON: return new FeScriptObjectButton(this, id);
				case FeScriptObject.ObjectType.SCROLL: return new FeScriptObjectScroll(this, id);
				case FeScriptObject.ObjectType.SCROLL2: return new FeScriptObjectScroll2(this, id);
				case FeScriptObject.ObjectType.SLIDER: return new FeScriptObjectSlider(this, id);
				case FeScriptObject.ObjectType.DRAW: return new FeScriptObjectDraw(this, id);
				case FeScriptObject.ObjectType.WIPE: return new FeScriptObjectWipe(this, id);
				case FeScriptObject.ObjectType.SOUND: return new FeScriptObjectSound(this, id);
				case FeScriptObject.ObjectType.BGTABLE: return new FeScriptObjectBgTable(this, id);
				case FeScriptObject.ObjectType.BGTABLE2: return new FeScriptObjectBgTable2(this, id);
				case FeScriptObject.ObjectType.CHTABLE: return new FeScriptObjectChTable(this, id);
				case FeScriptObject.ObjectType.CHTABLE2: return new FeScriptObjectChTable2(this, id);
				case FeScriptObject.ObjectType.CHTABLE3: return new FeScriptObjectChTable3(this, id);
				case FeScriptObject.ObjectType.STRING: return new FeScriptObjectString(this, id);
				case FeScriptObject.ObjectType.IMGWND: return new FeScriptObjectImgWnd(this, id);
				case FeScriptObject.ObjectType.NUMIMG: return new FeScriptObjectNumImg(this, id);
				case FeScriptObject.ObjectType.WBREAK: return new FeScriptObjectWBreak(this, id);
				case FeScriptObject.ObjectType.STRTABLE: return new FeScriptObjectStrTable(this, id);
				case FeScriptObject.ObjectType.FILELIST: return new FeScriptObjectFileList(this, id);
				case FeScriptObject.ObjectType.VIEWPORT: return new FeScriptObjectViewport(this, id);
				case FeScriptObject.ObjectType._BGBUTTON_: return new FeScriptObjectBgButton(this, id);
			}
			return null;
		}

		/// <summary>
		/// The count the name was defined with; 0 for a name that is no object.
		/// </summary>
		public int GetDimention(string name)
		{
			List<FeScriptObject> list;
			return objectNames.TryGetValue(name, out list) ? list.Count : 0;
		}

		/// <summary>
		/// Every object of the name, in index order (a new list); null for an unknown name.
		/// </summary>
		public List<FeScriptObject> GetObjects(string name)
		{
			List<FeScriptObject> list;
			return objectNames.TryGetValue(name, out list) ? new List<FeScriptObject>(list) : null;
		}

		/// <summary>
		/// Null for an unknown name or an index out of its range.
		/// </summary>
		public FeScriptObject GetObject(string name, int index)
		{
			List<FeScriptObject> list;
			if (objectNames.TryGetValue(name, out list) && index >= 0 && index < list.Count)
			{
				return list[index];
			}
			return null;
		}

		/// <summary>
		/// "name" is every object of that name, "name[expr]" the one at the index expr gives.
		/// </summary>
		private List<FeScriptObject> FindObjects(string name)
		{
			var list = name.Split(objectSeparator, StringSplitOptions.RemoveEmptyEntries);
			if (list.Length == 0)
			{
				return null;
			}
			if (list.Length == 1)
			{
				return GetObjects(list[0]);
			}
			FeScriptObject obj = GetObject(list[0], ToInt(list[1]));
			return obj != null ? new List<FeScriptObject> { obj } : null;
		}

		/// <summary>
		/// An image cell written "file:id" (id 0 when left out), as POS2 and SIZE2 give it.
		/// </summary>
		public bool GetFilenameAndID(string param, out string filename, out int id)
		{
			filename = null;
			id = 0;
			if (string.IsNullOrEmpty(param))
			{
				return false;
			}
			int colon = param.LastIndexOf(':');
			if (colon < 0)
			{
				filename = param;
				return true;
			}
			filename = param.Substring(0, colon);
			return int.TryParse(param.Substring(colon + 1), out id) && filename.Length > 0;
		}

		/// <summary>
		/// Reads the column heads of an OBJECT block: after the name column, each word is an
		/// InitializeHead name (any case), and "ID3" is ID + 3; another word is UNKOWN and its
		/// column is passed on unread.
		/// </summary>
		public void SetInitializeObjectHead(string fixStatement)
		{
			initializeHead = new List<FeScriptObject.InitializeHead>();
			var words = (fixStatement ?? "").Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			for (int n = 1; n < words.Length; n++)
			{
				FeScriptObject.InitializeHead head;
				int slot;
				if (words[n].Length > 2 && string.Compare(words[n], 0, "ID", 0, 2, true) == 0 && int.TryParse(words[n].Substring(2), out slot))
				{
					head = FeScriptObject.InitializeHead.ID + slot;
				}
				else if (Enum.TryParse(words[n], true, out head) == false || int.TryParse(words[n], out slot))
				{
					head = FeScriptObject.InitializeHead.UNKOWN;
				}
				initializeHead.Add(head);
			}
		}

		/// <summary>
		/// One OBJECT line: name ("name" for all of that name, "name[n]" for one) and its column
		/// values, converted by their heads. The values are kept for InitializeObject, added after
		/// those of earlier blocks.
		/// </summary>
		public void SetInitializeParam(string name, string[] values)
		{
			List<FeScriptObject> targets = FindObjects(name);
			if (targets == null)
			{
				Debug.LogError("FeScript: OBJECT line for unknown object " + name);
				return;
			}

			var heads = new List<FeScriptObject.InitializeHead>();
			var param = new List<FeScriptObject.InitializeParam>();
			for (int n = 0; n < values.Length && n < initializeHead.Count; n++)
			{
				heads.Add(initializeHead[n]);
				param.Add(ToInitializeParam(initializeHead[n], values[n]));
			}

			foreach (var obj in targets)
			{
				if (objectHeads.ContainsKey(obj) == false)
				{
					objectHeads.Add(obj, new List<FeScriptObject.InitializeHead>());
					objectParams.Add(obj, new List<FeScriptObject.InitializeParam>());
				}
				objectHeads[obj].AddRange(heads);
				objectParams[obj].AddRange(param);
			}
		}

		/// <summary>
		/// Every head keeps its text in paramString; the typed field its head reads is filled
		/// from it: "x,y" vectors, "r,g,b[,a]" colours, 0/1/true/false, an object name, or a
		/// number or expression.
		/// </summary>
		private FeScriptObject.InitializeParam ToInitializeParam(FeScriptObject.InitializeHead head, string value)
		{
			var param = new FeScriptObject.InitializeParam();
			param.paramString = value;
			if (head >= FeScriptObject.InitializeHead.ID)
			{
				param.paramID = (int)(head - FeScriptObject.InitializeHead.ID);
				param.paramInt = ToInt(value);
				return param;
			}

			switch (head)
			{
				case FeScriptObject.InitializeHead.FILE:
				case FeScriptObject.InitializeHead.POS2:
				case FeScriptObject.InitializeHead.SIZE2:
				case FeScriptObject.InitializeHead.TABLE:
				case FeScriptObject.InitializeHead.MASK:
				case FeScriptObject.InitializeHead.DIRECTPATH:
				case FeScriptObject.InitializeHead.UNKOWN:
					break;
				case FeScriptObject.InitializeHead.POSISION:
				case FeScriptObject.InitializeHead.BASE:
				case FeScriptObject.InitializeHead.SIZE:
				case FeScriptObject.InitializeHead.VRAM:
				case FeScriptObject.InitializeHead.EXPOS:
				case FeScriptObject.InitializeHead.VIEWPORT:
					{
						var v = ToInts(value);
						param.paramVector2 = new Vector2(v.Length > 0 ? v[0] : 0, v.Length > 1 ? v[1] : 0);
					}
					break;
				case FeScriptObject.InitializeHead.COLOR:
					{
						var v = ToInts(value);
						param.paramColor = new Color32(
							(byte)(v.Length > 0 ? v[0] : 255), (byte)(v.Length > 1 ? v[1] : 255),
							(byte)(v.Length > 2 ? v[2] : 255), (byte)(v.Length > 3 ? v[3] : 255));
					}
					break;
				case FeScriptObject.InitializeHead.DISP:
				case FeScriptObject.InitializeHead.ENABLE:
					param.paramBool = ToBool(value);
					break;
				case FeScriptObject.InitializeHead.PLANE:
				case FeScriptObject.InitializeHead.PARENT:
				case FeScriptObject.InitializeHead.KEY_U:
				case FeScriptObject.InitializeHead.KEY_D:
				case FeScriptObject.InitializeHead.KEY_L:
				case FeScriptObject.InitializeHead.KEY_R:
					{
						var found = FindObjects(value);
						param.paramObject = (found != null && found.Count > 0) ? found[0] : null;
					}
					break;
				default:
					param.paramInt = ToInt(value);
					break;
			}
			return param;
		}

		/// <summary>
		/// A plain number, else the value of the expression (0 when it has none).
		/// </summary>
		internal static int ToInt(string text)
		{
			int value;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			float f;
			if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			{
				return (int)f;
			}
			string result;
			if (SingletonClass<VariableData>.Instance.CalcExpression(text, out result))
			{
				bool b;
				if (SingletonClass<VariableData>.Instance.ResultValue.GetBool(out b))
				{
					return b ? 1 : 0;
				}
				SingletonClass<VariableData>.Instance.ResultValue.GetInt(out value);
				return value;
			}
			return 0;
		}

		private static int[] ToInts(string text)
		{
			var words = text.Split(valueSeparator, StringSplitOptions.RemoveEmptyEntries);
			var values = new int[words.Length];
			for (int n = 0; n < words.Length; n++)
			{
				values[n] = ToInt(words[n]);
			}
			return values;
		}

		private static bool ToBool(string text)
		{
			if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			return ToInt(text) != 0;
		}

		/// <summary>
		/// Hands each object its OBJECT values, then initializes every object in creation order,
		/// those without values too.
		/// </summary>
		public void InitializeObject()
		{
			foreach (var obj in objects)
			{
				if (objectHeads.ContainsKey(obj))
				{
					obj.SetInitializeParam(objectHeads[obj], objectParams[obj]);
				}
			}
			foreach (var obj in objects)
			{
				obj.Initialize();
			}
			objectHeads.Clear();
			objectParams.Clear();
		}

		public void PlayMotion(float deltaTime)
		{
			foreach (var obj in objects)
			{
				obj.ExecMotion(deltaTime);
			}
		}

		/// <summary>
		/// True while any object still has a motion running.
		/// </summary>
		public bool IsExecMotion()
		{
			foreach (var obj in objects)
			{
				if (obj.IsExecMotion())
				{
					return true;
				}
			}
			return false;
		}

		public void TerminateMotion()
		{
			foreach (var obj in objects)
			{
				obj.TerminateMotion();
			}
		}

		public void TerminateMotion(List<FeScriptObject> list)
		{
			if (list == null)
			{
				return;
			}
			foreach (var obj in list)
			{
				if (obj != null)
				{
					obj.TerminateMotion();
				}
			}
		}

		public void Update(float deltaTime)
		{
			foreach (var obj in objects)
			{
				obj.Update(deltaTime);
			}
		}

		public void Sleep()
		{
			foreach (var obj in objects)
			{
				obj.Sleep();
			}
		}

		public void Resume()
		{
			foreach (var obj in objects)
			{
				obj.Resume();
			}
		}

		/// <summary>
		/// Disposes every object, the background button too; the names are free again.
		/// </summary>
		public void DeleteAllObject()
		{
			foreach (var obj in objects)
			{
				obj.Dispose();
			}
			objects.Clear();
			objectNames.Clear();
			objectHeads.Clear();
			objectParams.Clear();
		}
	}
}
