using System.Collections.Generic;

namespace VELLERO.CommunicationGrid.Share.Logic
{
	/// <summary>
	/// Base command line parser. Each switch is stored with the value that follows it, or "" when
	/// the next argument is another switch. An entry ending in '#' stands for the text before it
	/// followed by a number, such as -p1 for "-p#".
	/// </summary>
	public abstract class Command
	{
		/// <summary>
		/// Set by the first error found: 1 duplicate switch, 2 missing switch before a value,
		/// 3 invalid switch.
		/// </summary>
		protected bool bError = false;
		protected int iErrorNum = 0;
		protected Dictionary<string, string> dSwitches = new Dictionary<string, string>();
		protected List<string> lInvalidSwitches = new List<string>();

		public Command(string[] args, string[] switches)
		{
			for (int i = 0; i < args.Length; i++)
			{
				if (!args[i].StartsWith("-"))
				{
					setError(2, args[i]);
					return;
				}
				if (!isSwitch(args[i], switches))
				{
					setError(3, args[i]);
					return;
				}
				if (dSwitches.ContainsKey(args[i]))
				{
					setError(1, args[i]);
					return;
				}
				string sSwitch = args[i];
				string sValue = "";
				if (i + 1 < args.Length && !args[i + 1].StartsWith("-"))
				{
					i++;
					sValue = args[i];
				}
				dSwitches.Add(sSwitch, sValue);
			}
		}

		public bool IsError
		{
			get { return bError; }
		}

		public abstract string ErrorText
		{
			get;
		}

		private void setError(int errorNum, string sSwitch)
		{
			bError = true;
			iErrorNum = errorNum;
			lInvalidSwitches.Add(sSwitch);
		}

		private static bool isSwitch(string sArg, string[] switches)
		{
			foreach (string s in switches)
			{
				if (sArg == s) return true;
				if (s.EndsWith("#"))
				{
					string sName = s.TrimEnd('#');
					if (sArg.Length > sName.Length && sArg.StartsWith(sName))
					{
						bool bDigits = true;
						for (int i = sName.Length; i < sArg.Length; i++)
							if ("0123456789".IndexOf(sArg[i]) < 0) bDigits = false;
						if (bDigits) return true;
					}
				}
			}
			return false;
		}
	}
}
