/*
 * Declares the ixbeZa enums for lock-mask modes, drawing modes, custom brush sizes and brush
 * properties; they contain no logic.
 */
namespace ixbeZa
{
	public enum LockMaskMode
	{
		Simple,
		Multiregion
	}

	public enum DrawMode
	{
		Default,
		CustomBrush,
		FloodFill,
		Pattern,
		Sticker,
		Stamp
	}

	public enum CustomBrushSizes
	{
		Eighths,
		Quarter,
		Half,
		Default,
		Twice,
		Four,
		Eight
	}

	public enum BrushProperties
	{
		Clear,
		Default,
		Simple,
		Pattern
	}
}
