using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Common.Validation
{
	public enum RuleType
	{
		DistinctIntervals,
		Interval,
		Length,
		LengthMax,
		LengthMin,
		LengthRange,
		MethodCall,
		MethodInvoke,
		NotEmpty,
		NotNull,
		Regex,
		Required,
		Unique,
		IsTrue,
		ExistsFile
	}

	public enum ValidationMethod
	{
		/// <summary>
		/// 0 - The valiadation method IsContained.
		/// </summary>
		IsContained,
		/// <summary>
		/// 1 - The valiadation method IsValid.
		/// </summary>
		IsValid,
		/// <summary>
		/// 2 - The static method call validation.
		/// </summary>
		StaticMethodCall,
		/// <summary>
		/// 3 - The static method invoke validation.
		/// </summary>
		StaticMethodInvoke
	}

	public enum ErrorType
	{
		[Display(Name = "Error", ResourceType = typeof(Localization.Messages))]
		Error,
		[Display(Name = "Warning", ResourceType = typeof(Localization.Messages))]
		Warning
	}

	public enum OpenBrackets
	{
		/// <summary>
		/// 0 = Round brackets ( )
		/// </summary>
		Round,
		/// <summary>
		/// 1 = Square brackts [ ]
		/// </summary>
		Square
	}
}
