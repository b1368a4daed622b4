using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.Base
{
	/// <summary>
	/// Структура параметров команды трансформации.
	/// </summary>
	public struct RotationParameters : TransformationCommandParameters
	{
		/// <summary>
		/// Copies every setting of par and replaces only the arc. Arc is also settable, but since
		/// this is a struct, setting it on a copy, such as one read from a property or boxed as
		/// TransformationCommandParameters, leaves the original unchanged.
		/// </summary>
		public RotationParameters(RotationParameters par, CcCircularArc arc)
			: this(par.Stamp, par.IsDynamic, arc, par.CanRevolve, par.KeepParametric, par.CanCreateSurfacesAfterRevolve, par.CanCreateSolidsAfterRevolve, par.AssignItems) { }
		
		/// <summary>
		/// Инициализирует новый экземпляр структуры RotationParameters.
		/// </summary>
		/// <param name="arc">Дуга.</param>
		public RotationParameters(CommandStamp stamp, bool isDynamic, CcCircularArc arc, bool canRevolve, bool keepParametric, bool createSurfacesAfterRevolve, bool createSolidsAfterRevolve, AssignItemsEnum assignItems)
		{
			// A struct constructor must assign every property before it returns, so each one is
			// set here even when it holds false or a default.
			Stamp = stamp;
			IsDynamic = isDynamic;
			Arc = arc;
			CanRevolve = canRevolve;
			KeepParametric = keepParametric;
			CanCreateSurfacesAfterRevolve = createSurfacesAfterRevolve;
			CanCreateSolidsAfterRevolve = createSolidsAfterRevolve;
			AssignItems = assignItems;
		}

		/// <summary>
		/// Моментальный снимок состояния команды трансформации.
		/// </summary>
		public CommandStamp Stamp { get; private set; }

		/// <summary>
		/// Команда трансформации выполняется динамически.
		/// </summary>
		public bool IsDynamic { get; private set; }

		/// <summary>
		/// Наследование аналитических свойств после выполнения трансформации.
		/// </summary>
		public AssignItemsEnum AssignItems { get; private set; }

		/// <summary>
		/// Дуга трансформации.
		/// </summary>
		public CcCircularArc Arc { get; set; }

		/// <summary>
		/// Выпускать исходные элементы из родительских структур.
		/// </summary>
		public bool CanRevolve { get; private set; }

		/// <summary>
		/// Сохранять исходные элементы.
		/// </summary>
		public bool KeepParametric { get; private set; }

		/// <summary>
		/// Создавать поверхности после выполнения трансформации.
		/// </summary>
		public bool CanCreateSurfacesAfterRevolve { get; private set; }

		/// <summary>
		/// Создавать объемы после трансформации.
		/// </summary>
		public bool CanCreateSolidsAfterRevolve { get; private set; }
	}

	/// <summary>
	/// Структура параметров команды трансформации.
	/// </summary>
	public struct ScalingParameters : TransformationCommandParameters
	{
		/// <summary>
		/// Only the constructor writes these fields, so the scaling parameters stay fixed once
		/// built.
		/// </summary>
		private bool _isDynamic;
		private CcPoint3d _scaleCenter;
		private CcVector3d _scaleFactor;
		private CommandStamp _stamp;

		/// <summary>
		/// Инициализирует новый экземпляр структуры ScalingParameters.
		/// </summary>
		/// <param name="scaleCenter">Центр масштабирования.</param>
		/// <param name="scaleFactor">Коэффициент масштабирования.</param>
		public ScalingParameters(CommandStamp stamp, bool isDynamic, CcPoint3d scaleCenter, CcVector3d scaleFactor, AssignItemsEnum assignItems)
		{
			_stamp = stamp;
			_isDynamic = isDynamic;
			_scaleCenter = scaleCenter;
			_scaleFactor = scaleFactor;
			AssignItems = assignItems;
		}

		/// <summary>
		/// Наследование аналитических свойств после выполнения трансформации.
		/// </summary>
		public AssignItemsEnum AssignItems { get; private set; }

		/// <summary>
		/// Команда трансформации выполняется динамически.
		/// </summary>
		public bool IsDynamic => _isDynamic;

		/// <summary>
		/// Центр масштабирования.
		/// </summary>
		public CcPoint3d ScaleCenter => _scaleCenter;

		/// <summary>
		/// Коэффициент масштабирования.
		/// </summary>
		public CcVector3d ScaleFactor => _scaleFactor;

		/// <summary>
		/// Моментальный снимок состояния команды трансформации.
		/// </summary>
		public CommandStamp Stamp => _stamp;
	}

	/// <summary>
	/// Структура параметров команды трансформации.
	/// </summary>
	public struct TranslationParameters : TransformationCommandParameters
	{
		/// <summary>
		/// Инициализирует новый экземпляр структуры TranslationParameters.
		/// </summary>
		/// <param name="stamp">Моментальный снимок состояния команды трансформации.</param>
		/// <param name="isDynamic">Динамическое выполнение команды трансформации.</param>
		/// <param name="positionDelta">Смещение позиции.</param>
		/// <param name="translationDelta">Смещение трансляции.</param>
		/// <param name="canExtrude">Высвобождать исходные элементы из их родителя.</param>
		/// <param name="keepParametric">Сохранять исходные элементы.</param>
		/// <param name="canCreateSurfacesAfterExtrusion">Создавать поверхности после выдавливания.</param>
		/// <param name="canCreateSolidsAfterExtrusion">Создавать твердотельные элементы после выдавливания.</param>
		/// <param name="assignItems">Наследование аналитических свойств после трансформации.</param>
		public TranslationParameters(CommandStamp stamp, bool isDynamic, CcVector3d positionDelta, CcVector3d translationDelta, bool canExtrude, bool keepParametric, bool canCreateSurfacesAfterExtrusion, bool canCreateSolidsAfterExtrusion, AssignItemsEnum assignItems)
		{
			// Every property is assigned, as the struct constructor requires. PositionDelta alone
			// has a public setter, and a change made on a copy, such as one read from a property
			// or held as TransformationCommandParameters, does not reach the original.
			Stamp = stamp;
			IsDynamic = isDynamic;
			KeepParametric = keepParametric;
			AssignItems = assignItems;
			PositionDelta = positionDelta;
			TranslationDelta = translationDelta;
			CanExtrude = canExtrude;
			CanCreateSurfacesAfterExtrusion = canCreateSurfacesAfterExtrusion;
			CanCreateSolidsAfterExtrusion = canCreateSolidsAfterExtrusion;
		}

		/// <summary>
		/// Моментальный снимок состояния команды трансформации.
		/// </summary>
		public CommandStamp Stamp { get; private set; }

		/// <summary>
		/// Команда трансформации выполняется динамически.
		/// </summary>
		public bool IsDynamic { get; private set; }

		/// <summary>
		/// Наследование аналитических свойств после трансформации.
		/// </summary>
		public AssignItemsEnum AssignItems { get; private set; }

		/// <summary>
		/// Сохранять исходные элементы.
		/// </summary>
		public bool KeepParametric { get; private set; } 

		/// <summary>
		/// Смещение позиции.
		/// </summary>
		public CcVector3d PositionDelta { get; set; }

		/// <summary>
		/// Смещение трансляции.
		/// </summary>
		public CcVector3d TranslationDelta { get; private set; }

		/// <summary>
		/// Высвобождать исходные элементы из их родителя.
		/// </summary>
		public bool CanExtrude { get; private set; } 

		/// <summary>
		/// Создавать поверхности после выдавливания.
		/// </summary>
		public bool CanCreateSurfacesAfterExtrusion { get; private set; }

		/// <summary>
		/// Создавать твердотельные элементы после выдавливания.
		/// </summary>
		public bool CanCreateSolidsAfterExtrusion { get; private set; }
	}
}
