/*
 * Sound categories numbered from 1, so default(ESoundType) is 0, which no member names.
 */
namespace Modules.Sound
{
		public enum ESoundType
		{
			Music = 1,
			Ambiance = 2,
			Sfx = 3
		}
}
