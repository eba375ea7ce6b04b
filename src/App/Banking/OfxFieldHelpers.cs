using System;

namespace App.Banking {
	internal class OfxFieldHelpers {
		/* Return the current length of a string. */
		public int GetTextLength(string text) {
			return text.Length;
		}

		/* Read a required simple element from the specified parent node. */
		protected internal static void ReadRequiredField(OfxReader parent, string name, TextBuffer target) {
			ReadField(parent, name, target, true);
		}

		/* Read an optional simple element from the specified parent node. */
		protected internal static void ReadField(OfxReader parent, string name, TextBuffer target, bool required) {
			ReadFieldWithOptions(parent, name, target, required, true);
		}

		/* Read a simple element from the specified parent node. */
		protected internal static void ReadFieldWithOptions(OfxReader parent, string name, TextBuffer target, bool required, bool clear) {
			if(clear) {
				target.SetText("");
			}

			if(parent.HasElement(name)) {
				parent.MoveTo(name);
				target.Append(parent.GetText());
				parent.MoveTo("..");
			} else if(required) {
				TextBuffer message = new TextBuffer();
				message.SetText("Required field missing: \"");
				message.Append(name);
				message.Append("\".");
				throw new EngineException(2000, message.GetText());
			}
		}
		
		public virtual Object Clone()  {
			return MemberwiseClone();
		}
	}
}
