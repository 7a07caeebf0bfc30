/*
 * Recognises a target in a file path by testing its candidate names in order with
 * TargetHelper.IsTarget against the file name's suffix. CreateFrom takes the candidates from an
 * enum's member names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Common.Settings
{
	public class TargetHandler : ITargetHandler
	{
		private readonly IEnumerable<string> targetNames;

		public TargetHandler(params string[] targetNames) 
			: this(targetNames.AsEnumerable())
		{

		}

		public TargetHandler(IEnumerable<string> targetNames)
		{
			this.targetNames = targetNames;
		}

		public static TargetHandler CreateFrom<TEnum>() where TEnum : struct
		{
			var targetNames = Enum.GetNames(typeof(TEnum));

			return new TargetHandler(targetNames);
		}

		public bool TryGetTarget(string filePath, out string targetName)
		{
			// The first match wins, and the name comes back in the candidate's own casing. For
			// example, the names [Ios, Android] with "app.IOS.js" give "Ios". No match leaves null
			// and returns false.
			targetName = this.targetNames
				.FirstOrDefault(nextName => TargetHelper.IsTarget(filePath, nextName));

			return targetName != null;
		}
	}
}
