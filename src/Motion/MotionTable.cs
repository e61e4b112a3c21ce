using System;
using System.Collections.Generic;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// モーション名の表: a script name is the first-version class name without "Motion_" ("move",
	/// "fade", "mscale", "ascalessp"...), and creates the Motion_m2* class derived from it.
	/// </summary>
	public class MotionTable : SingletonClass<MotionTable>
	{
		private const string prefix = "Motion_";
		private const string prefixVersion2 = "Motion_m2";

		private readonly Dictionary<string, Type> table = new Dictionary<string, Type>();

		public void Initialize()
		{
			table.Clear();
			foreach (var type in typeof(CsMotion).Assembly.GetTypes())
			{
				if (type.Namespace == typeof(CsMotion).Namespace && type.Name.StartsWith(prefixVersion2)
					&& typeof(CsMotion).IsAssignableFrom(type) && type.BaseType.Name.StartsWith(prefix))
				{
					table[type.BaseType.Name.Substring(prefix.Length)] = type;
				}
			}
		}

		/// <summary>
		/// param[0] is the name, the rest the motion's parameters. Null for an unknown name or
		/// refused parameters.
		/// </summary>
		public CsMotion Create(CommonVisualStatusSet status, string[] param)
		{
			if (table.Count == 0)
			{
				Initialize();
			}
			if (param == null || param.Length == 0 || !table.TryGetValue(param[0], out var type))
			{
				return null;
			}
			var args = new string[param.Length - 1];
			Array.Copy(param, 1, args, 0, args.Length);
			var motion = (CsMotion)Activator.CreateInstance(type, status, args);
			return motion.IsValid ? motion : null;
		}
	}
}
