/*
 * Defines message cases of a `Msg` hierarchy for UI settings and events: Gantt sorting, grouping,
 * filtering and exception lines; label, colour, legend, partition and delay-annotation display;
 * node expansion; find; target activity; near-critical value; panes; Gantt columns; and a
 * reanalysis result. Each case is a subclass that stores its payload in readonly fields and passes
 * its own integer to the `Msg` base constructor. Constructors are internal, so only code in this
 * assembly creates messages. Other code reads payloads through the `Item`, `Item1`/`Item2` or
 * lowercase named properties. It can tell cases apart by type or by that integer.
 */
using Microsoft.FSharp.Core;

namespace Da
{
  public static partial class Program
  {
    public partial class Msg
    {
      public partial class SetGanttSortField : Msg
      {
        /// <summary>
        /// Returns the `item` field declared in another part of this partial class.
        /// </summary>
        public Da.Shared.ActivitySortField Item => item;
      }
      public class SetGanttSortFieldIsAscending : Msg
      {
        internal readonly bool item;
        /// <summary>
        /// Each case passes a distinct integer to the base (16–21, 25–33, 35 and 39–41 here), so if
        /// two cases reused a value they could not be told apart by it.
        /// </summary>
        internal SetGanttSortFieldIsAscending(bool item) : base(16)
        {
          this.item = item;
        }
        public bool Item => item;
      }
      public class SetGanttIsGroupedByWbs : Msg
      {
        internal readonly bool item;
        internal SetGanttIsGroupedByWbs(bool item) : base(17)
        {
          this.item = item;
        }
        public bool Item => item;
      }
      public class SetGanttIsFilteringEnabled : Msg
      {
        internal readonly bool item;
        internal SetGanttIsFilteringEnabled(bool item) : base(18)
        {
          this.item = item;
        }
        public bool Item => item;
      }
      public class SetGanttMustAllFiltersMatch : Msg
      {
        internal readonly bool item;
        internal SetGanttMustAllFiltersMatch(bool item) : base(19)
        {
          this.item = item;
        }
        public bool Item => item;
      }
      public class SetGanttFilterIsActive : Msg
      {
        internal readonly Gantt.BuiltInActivityFilter item1;
        internal readonly bool item2;
        /// <summary>
        /// Carries two values: which built-in filter, and the flag to set for it.
        /// </summary>
        internal SetGanttFilterIsActive(Gantt.BuiltInActivityFilter item1, bool item2) : base(20)
        {
          this.item1 = item1;
          this.item2 = item2;
        }
        public Gantt.BuiltInActivityFilter Item1 => item1;
        public bool Item2 => item2;
      }
      public class SetGanttShowExceptionLines : Msg
      {
        internal readonly bool item;
        internal SetGanttShowExceptionLines(bool item) : base(21)
        {
          this.item = item;
        }
        public bool Item => item;
      }
      public class SetLabelsMode : Msg
      {
        internal readonly Da.Shared.LabelsMode item;
        /// <summary>
        /// The mode is stored as given; the constructor does no validation.
        /// </summary>
        internal SetLabelsMode(Da.Shared.LabelsMode item) : base(25)
        {
          this.item = item;
        }
        public Da.Shared.LabelsMode Item => item;
      }
      public class SetColorsMode : Msg
      {
        internal readonly Da.Shared.ColorsMode item;
        internal SetColorsMode(Da.Shared.ColorsMode item) : base(26)
        {
          this.item = item;
        }
        public Da.Shared.ColorsMode Item => item;
      }
      public class SetIsLegendPaneExpanded : Msg
      {
        internal readonly bool item;
        internal SetIsLegendPaneExpanded(bool item) : base(27)
        {
          this.item = item;
        }
        public bool Item => item;
      }
      public class SetPartitionScheme : Msg
      {
        internal readonly Da.Shared.TimelinePartitionScheme item;
        internal SetPartitionScheme(Da.Shared.TimelinePartitionScheme item) : base(28)
        {
          this.item = item;
        }
        public Da.Shared.TimelinePartitionScheme Item => item;
      }
      public class SetShowDelayAnnotations : Msg
      {
        internal readonly bool item;
        internal SetShowDelayAnnotations(bool item) : base(29)
        {
          this.item = item;
        }
        public bool Item => item;
      }
      public class SetNodeExpansion : Msg
      {
        internal readonly int item1;
        internal readonly bool item2;
        /// <summary>
        /// Pairs an integer with a flag for that integer's expansion state; the integer is not
        /// range-checked here.
        /// </summary>
        internal SetNodeExpansion(int item1, bool item2) : base(30)
        {
          this.item1 = item1;
          this.item2 = item2;
        }
        public int Item1 => item1;
        public bool Item2 => item2;
      }
      public class SetIsFindActive : Msg
      {
        internal readonly bool _isActive;
        internal readonly bool _openSearchAutomatically;
        /// <summary>
        /// Fields use a leading underscore, and the public properties use the same names without
        /// it, in lowercase.
        /// </summary>
        internal SetIsFindActive(bool _isActive, bool _openSearchAutomatically) : base(31)
        {
          this._isActive = _isActive;
          this._openSearchAutomatically = _openSearchAutomatically;
        }
        public bool isActive => _isActive;
        public bool openSearchAutomatically => _openSearchAutomatically;
      }
      public class SetActivityToFind : Msg
      {
        internal readonly FSharpValueOption<Da.Shared.ElementHandle> item1;
        internal readonly bool _focusOnActivity;
        /// <summary>
        /// `FSharpValueOption` is a struct, so `item1` is never null; `ValueNone` is the way to
        /// carry no activity. `_focusOnActivity` is stored separately.
        /// </summary>
        internal SetActivityToFind(FSharpValueOption<Da.Shared.ElementHandle> item1, bool _focusOnActivity) : base(32)
        {
          this.item1 = item1;
          this._focusOnActivity = _focusOnActivity;
        }
        public FSharpValueOption<Da.Shared.ElementHandle> Item1 => item1;
        public bool focusOnActivity => _focusOnActivity;
      }
      public class SetTargetActivityView : Msg
      {
        internal readonly Da.Shared.ElementHandle item;
        /// <summary>
        /// Unlike `SetActivityToFind`, this takes a plain `ElementHandle` rather than an optional
        /// one.
        /// </summary>
        internal SetTargetActivityView(Da.Shared.ElementHandle item) : base(33)
        {
          this.item = item;
        }
        public Da.Shared.ElementHandle Item => item;
      }
      public class EditNearCritical : Msg
      {
        internal readonly double item;
        /// <summary>
        /// Any double is accepted, including negative values or NaN, since nothing here checks the
        /// value.
        /// </summary>
        internal EditNearCritical(double item) : base(35)
        {
          this.item = item;
        }
        public double Item => item;
      }
      public class UpdatePanes : Msg
      {
        internal readonly PaneStates item1;
        internal readonly string _setting;
        internal readonly Da.Shared.ScreenPaneState _state;
        /// <summary>
        /// Carries a full `PaneStates` value alongside one setting name and its new
        /// `ScreenPaneState`. The three values are stored independently, with no check that they
        /// agree.
        /// </summary>
        internal UpdatePanes(PaneStates item1, string _setting, Da.Shared.ScreenPaneState _state) : base(39)
        {
          this.item1 = item1;
          this._setting = _setting;
          this._state = _state;
        }
        public PaneStates Item1 => item1;
        public string setting => _setting;
        public Da.Shared.ScreenPaneState state => _state;
      }
      public class UpdateGanttColumns : Msg
      {
        internal readonly Da.Shared.GanttColumn[] item;
        /// <summary>
        /// Stores the array reference as passed rather than a copy, so later changes to the
        /// caller's array show through `Item`.
        /// </summary>
        internal UpdateGanttColumns(Da.Shared.GanttColumn[] item) : base(40)
        {
          this.item = item;
        }
        public Da.Shared.GanttColumn[] Item => item;
      }
      public partial class ReanalysisCompletedAfterTargetChanged : Msg
      {
        internal readonly DelayCalculation.PartitionedDataset item;
        /// <summary>
        /// The dataset is kept in an internal field, so only code inside the assembly can read it
        /// directly.
        /// </summary>
        internal ReanalysisCompletedAfterTargetChanged(DelayCalculation.PartitionedDataset item) : base(41)
        {
          this.item = item;
        }
      }
    }
  }
}
