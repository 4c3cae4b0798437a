/*
 * Chooses whether processing continues or stops after an error.
 */
namespace DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses
{
	public enum ProcessingOption { ContinueOnError , BreakOnError }
}
