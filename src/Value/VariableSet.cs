using System.Collections.Generic;
using ProtoBuf;

namespace DalraDor.Value
{
	/// <summary>
	/// The int and string variables of one scope: the global set, or a task's locals whose
	/// parent is the global set.
	/// </summary>
	[ProtoContract]
	public class VariableSet
	{
		/// <summary>
		/// The named ints a script player writes each frame: the last slots of the 512 locals.
		/// </summary>
		public static readonly Dictionary<string, int> IntNames = new Dictionary<string, int>
		{
			{ "_EXITCODE_", 504 },
			{ "_MOUSE_X_", 505 },
			{ "_MOUSE_Y_", 506 },
			{ "_CLICK_L_", 507 },
			{ "_CLICK_R_", 508 },
			{ "_SCRL_U_", 509 },
			{ "_SCRL_D_", 510 },
			{ "_FRAME_", 511 },
		};

		[ProtoMember(1)]
		public Variable<int> intVariable;

		[ProtoMember(2)]
		public Variable<string> StringVariable;

		public VariableSet()
			: this(0, 0)
		{
		}

		public VariableSet(int intCount, int stringCount)
		{
			this.intVariable = new Variable<int>(intCount, 0, IntNames);
			this.StringVariable = new Variable<string>(stringCount, "", null);
		}

		public Variable<int> IntVariable
		{
			get { return this.intVariable; }
		}

		/// <summary>
		/// Indexes past this set's own variables go to parent; null cuts the link.
		/// </summary>
		public void SetParent(VariableSet parent)
		{
			this.intVariable.ParentVariable = parent != null ? parent.intVariable : null;
			this.StringVariable.ParentVariable = parent != null ? parent.StringVariable : null;
		}

		public void CopyValue(VariableSet from)
		{
			this.intVariable.CopyValue(from.intVariable);
			this.StringVariable.CopyValue(from.StringVariable);
		}
	}
}
