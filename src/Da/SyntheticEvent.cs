/*
 * Defines two closed unions of the changes made in one period. SyntheticEvent has fifteen cases,
 * and each wraps one event payload; AnnotatedSyntheticEvent pairs the same tags with that payload
 * after annotation. Every constructor is internal, so callers build values only through the static
 * New… factories and tell cases apart by comparing Tag with the SyntheticEvent.Tags constants. The
 * Microsoft.FSharp.Core CompilationMapping attributes mark the types as an F# union and each
 * factory as one of its cases, with each factory's index equal to its tag. The three generic
 * holders at the end carry the annotation tuples that most annotated cases wrap, and no type here
 * copies or checks what it is given.
 */
using System;
using Microsoft.FSharp.Core;

namespace Da
{
    /// <summary>
    /// One change of a period, as the simulation replays it onto the schedule inputs. The case
    /// order is the replay order of the kinds within a period.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class SyntheticEvent
    {
        /// <summary>
        /// An internal constructor closes the hierarchy: outside this assembly nothing can derive,
        /// so the nested sealed classes below are the only cases.
        /// </summary>
        internal SyntheticEvent()
        {
        }

        /// <summary>
        /// Each case returns its own constant from Tags, so a switch on Tag covers every case
        /// without type tests.
        /// </summary>
        public abstract int Tag { get; }

        /// <summary>
        /// The values 0 to 14 must stay equal to the UnionCase indices on the factories below.
        /// AnnotatedSyntheticEvent reuses these constants for its own tags, so renumbering a kind
        /// here renumbers it in both unions together.
        /// </summary>
        public static class Tags
        {
            public const int StructureChanged = 0;
            public const int StructureInverted = 1;
            public const int CalendarEdited = 2;
            public const int CalendarReassigned = 3;
            public const int ActivityTypeChanged = 4;
            public const int ActivityPredLogicChanged = 5;
            public const int ActivityOwnLogicChanged = 6;
            public const int OriginalDurationChanged = 7;
            public const int ForecastDurationChanged = 8;
            public const int OffForecast = 9;
            public const int ActivityWbsNodeChanged = 10;
            public const int ActivityNameChanged = 11;
            public const int CalendarAssignmentEdits = 12;
            public const int WbsNodeAddedOrRemoved = 13;
            public const int WbsNodeNameChanged = 14;
        }

        /// <summary>
        /// Each factory wraps its argument unchanged and returns it typed as the base class; a null
        /// item is accepted and stored as null.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static SyntheticEvent NewStructureChanged(StructureChangedEvent item) => new StructureChanged(item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static SyntheticEvent NewStructureInverted(StructureInvertedEvent item) => new StructureInverted(item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static SyntheticEvent NewCalendarEdited(CalendarEditedEvent item) => new CalendarEdited(item);

        /// <summary>
        /// The payload type differs from the case name here: a CalendarReassigned case carries an
        /// ActivityCalendarReassignedEvent.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        public static SyntheticEvent NewCalendarReassigned(ActivityCalendarReassignedEvent item) => new CalendarReassigned(item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        public static SyntheticEvent NewActivityTypeChanged(ActivityTypeChangedEvent item) => new ActivityTypeChanged(item);

        /// <summary>
        /// Predecessor-logic changes carry a LagChangedEvent, while the own-logic case below
        /// carries a ConstraintChangedEvent.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        public static SyntheticEvent NewActivityPredLogicChanged(LagChangedEvent item) => new ActivityPredLogicChanged(item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
        public static SyntheticEvent NewActivityOwnLogicChanged(ConstraintChangedEvent item) => new ActivityOwnLogicChanged(item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
        public static SyntheticEvent NewOriginalDurationChanged(OriginalDurationChangedEvent item) => new OriginalDurationChanged(item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
        public static SyntheticEvent NewForecastDurationChanged(ForecastDurationChangedEvent item) => new ForecastDurationChanged(item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
        public static SyntheticEvent NewOffForecast(OffForecastEvent item) => new OffForecast(item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
        public static SyntheticEvent NewActivityWbsNodeChanged(ActivityWbsNodeChangedEvent item) => new ActivityWbsNodeChanged(item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 11)]
        public static SyntheticEvent NewActivityNameChanged(ActivityNameChangedEvent item) => new ActivityNameChanged(item);

        /// <summary>
        /// The same payload type as CalendarEdited, but many at once; the caller's array reference
        /// is stored, so later writes to its elements show through Item.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 12)]
        public static SyntheticEvent NewCalendarAssignmentEdits(CalendarEditedEvent[] item) => new CalendarAssignmentEdits(item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 13)]
        public static SyntheticEvent NewWbsNodeAddedOrRemoved(WbsNodeAddedOrRemovedEvent item) => new WbsNodeAddedOrRemoved(item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 14)]
        public static SyntheticEvent NewWbsNodeNameChanged(WbsNodeNameChangedEvent item) => new WbsNodeNameChanged(item);

        /// <summary>
        /// Every case class follows this pattern: sealed, with a payload set once in the internal
        /// constructor and exposed through a get-only Item.
        /// </summary>
        [Serializable]
        public sealed class StructureChanged : SyntheticEvent
        {
            internal StructureChanged(StructureChangedEvent item)
            {
                Item = item;
            }

            /// <summary>
            /// Item can be null if the factory was given null; nothing here rejects it.
            /// </summary>
            public StructureChangedEvent Item { get; }
            public override int Tag => Tags.StructureChanged;
        }

        [Serializable]
        public sealed class StructureInverted : SyntheticEvent
        {
            internal StructureInverted(StructureInvertedEvent item)
            {
                Item = item;
            }

            public StructureInvertedEvent Item { get; }
            public override int Tag => Tags.StructureInverted;
        }

        [Serializable]
        public sealed class CalendarEdited : SyntheticEvent
        {
            internal CalendarEdited(CalendarEditedEvent item)
            {
                Item = item;
            }

            public CalendarEditedEvent Item { get; }
            public override int Tag => Tags.CalendarEdited;
        }

        [Serializable]
        public sealed class CalendarReassigned : SyntheticEvent
        {
            internal CalendarReassigned(ActivityCalendarReassignedEvent item)
            {
                Item = item;
            }

            public ActivityCalendarReassignedEvent Item { get; }
            public override int Tag => Tags.CalendarReassigned;
        }

        [Serializable]
        public sealed class ActivityTypeChanged : SyntheticEvent
        {
            internal ActivityTypeChanged(ActivityTypeChangedEvent item)
            {
                Item = item;
            }

            public ActivityTypeChangedEvent Item { get; }
            public override int Tag => Tags.ActivityTypeChanged;
        }

        [Serializable]
        public sealed class ActivityPredLogicChanged : SyntheticEvent
        {
            internal ActivityPredLogicChanged(LagChangedEvent item)
            {
                Item = item;
            }

            public LagChangedEvent Item { get; }
            public override int Tag => Tags.ActivityPredLogicChanged;
        }

        [Serializable]
        public sealed class ActivityOwnLogicChanged : SyntheticEvent
        {
            internal ActivityOwnLogicChanged(ConstraintChangedEvent item)
            {
                Item = item;
            }

            public ConstraintChangedEvent Item { get; }
            public override int Tag => Tags.ActivityOwnLogicChanged;
        }

        [Serializable]
        public sealed class OriginalDurationChanged : SyntheticEvent
        {
            internal OriginalDurationChanged(OriginalDurationChangedEvent item)
            {
                Item = item;
            }

            public OriginalDurationChangedEvent Item { get; }
            public override int Tag => Tags.OriginalDurationChanged;
        }

        [Serializable]
        public sealed class ForecastDurationChanged : SyntheticEvent
        {
            internal ForecastDurationChanged(ForecastDurationChangedEvent item)
            {
                Item = item;
            }

            public ForecastDurationChangedEvent Item { get; }
            public override int Tag => Tags.ForecastDurationChanged;
        }

        [Serializable]
        public sealed class OffForecast : SyntheticEvent
        {
            internal OffForecast(OffForecastEvent item)
            {
                Item = item;
            }

            public OffForecastEvent Item { get; }
            public override int Tag => Tags.OffForecast;
        }

        [Serializable]
        public sealed class ActivityWbsNodeChanged : SyntheticEvent
        {
            internal ActivityWbsNodeChanged(ActivityWbsNodeChangedEvent item)
            {
                Item = item;
            }

            public ActivityWbsNodeChangedEvent Item { get; }
            public override int Tag => Tags.ActivityWbsNodeChanged;
        }

        [Serializable]
        public sealed class ActivityNameChanged : SyntheticEvent
        {
            internal ActivityNameChanged(ActivityNameChangedEvent item)
            {
                Item = item;
            }

            public ActivityNameChangedEvent Item { get; }
            public override int Tag => Tags.ActivityNameChanged;
        }

        [Serializable]
        public sealed class CalendarAssignmentEdits : SyntheticEvent
        {
            internal CalendarAssignmentEdits(CalendarEditedEvent[] item)
            {
                Item = item;
            }

            /// <summary>
            /// Only the reference is read-only; the array elements can still be replaced by anyone
            /// holding it.
            /// </summary>
            public CalendarEditedEvent[] Item { get; }
            public override int Tag => Tags.CalendarAssignmentEdits;
        }

        [Serializable]
        public sealed class WbsNodeAddedOrRemoved : SyntheticEvent
        {
            internal WbsNodeAddedOrRemoved(WbsNodeAddedOrRemovedEvent item)
            {
                Item = item;
            }

            public WbsNodeAddedOrRemovedEvent Item { get; }
            public override int Tag => Tags.WbsNodeAddedOrRemoved;
        }

        [Serializable]
        public sealed class WbsNodeNameChanged : SyntheticEvent
        {
            internal WbsNodeNameChanged(WbsNodeNameChangedEvent item)
            {
                Item = item;
            }

            public WbsNodeNameChangedEvent Item { get; }
            public override int Tag => Tags.WbsNodeNameChanged;
        }
    }

    /// <summary>
    /// A synthetic event after it was applied, with its annotation; the tags are those of
    /// SyntheticEvent.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class AnnotatedSyntheticEvent
    {
        /// <summary>
        /// As with SyntheticEvent, the internal constructor keeps Case&lt;T&gt; the only subclass.
        /// </summary>
        internal AnnotatedSyntheticEvent()
        {
        }

        /// <summary>
        /// The tag comes from the value stored at construction, not from the class, because one
        /// generic class serves every case.
        /// </summary>
        public abstract int Tag { get; }

        /// <summary>
        /// Most annotated cases wrap a DrawAnnotatedEvent whose first two type arguments are int
        /// and whose third is the original payload type.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static AnnotatedSyntheticEvent NewAnnotatedStructureChanged(DrawAnnotatedEvent<int, int, StructureChangedEvent> item) => new Case<DrawAnnotatedEvent<int, int, StructureChangedEvent>>(SyntheticEvent.Tags.StructureChanged, item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static AnnotatedSyntheticEvent NewAnnotatedStructureInverted(DrawAnnotatedEvent<int, int, StructureInvertedEvent> item) => new Case<DrawAnnotatedEvent<int, int, StructureInvertedEvent>>(SyntheticEvent.Tags.StructureInverted, item);

        /// <summary>
        /// Calendar edits are annotated without draws, so this case uses DrawlessAnnotatedEvent
        /// with the event first and an int second.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static AnnotatedSyntheticEvent NewAnnotatedCalendarEdited(DrawlessAnnotatedEvent<CalendarEditedEvent, int> item) => new Case<DrawlessAnnotatedEvent<CalendarEditedEvent, int>>(SyntheticEvent.Tags.CalendarEdited, item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        public static AnnotatedSyntheticEvent NewAnnotatedCalendarReassigned(DrawAnnotatedEvent<int, int, ActivityCalendarReassignedEvent> item) => new Case<DrawAnnotatedEvent<int, int, ActivityCalendarReassignedEvent>>(SyntheticEvent.Tags.CalendarReassigned, item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        public static AnnotatedSyntheticEvent NewAnnotatedActivityTypeChanged(DrawAnnotatedEvent<int, int, ActivityTypeChangedEvent> item) => new Case<DrawAnnotatedEvent<int, int, ActivityTypeChangedEvent>>(SyntheticEvent.Tags.ActivityTypeChanged, item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        public static AnnotatedSyntheticEvent NewAnnotatedActivityPredLogicChanged(DrawAnnotatedEvent<int, int, LagChangedEvent> item) => new Case<DrawAnnotatedEvent<int, int, LagChangedEvent>>(SyntheticEvent.Tags.ActivityPredLogicChanged, item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
        public static AnnotatedSyntheticEvent NewAnnotatedActivityOwnLogicChanged(DrawAnnotatedEvent<int, int, ConstraintChangedEvent> item) => new Case<DrawAnnotatedEvent<int, int, ConstraintChangedEvent>>(SyntheticEvent.Tags.ActivityOwnLogicChanged, item);

        /// <summary>
        /// Duration and name changes use DrawAnnotatedDurationOrNameChange, a separate class with
        /// the same shape, so their annotations can't be passed where a DrawAnnotatedEvent is
        /// expected.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
        public static AnnotatedSyntheticEvent NewAnnotatedOriginalDurationChanged(DrawAnnotatedDurationOrNameChange<int, int, OriginalDurationChangedEvent> item) => new Case<DrawAnnotatedDurationOrNameChange<int, int, OriginalDurationChangedEvent>>(SyntheticEvent.Tags.OriginalDurationChanged, item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
        public static AnnotatedSyntheticEvent NewAnnotatedForecastDurationChanged(DrawAnnotatedDurationOrNameChange<int, int, ForecastDurationChangedEvent> item) => new Case<DrawAnnotatedDurationOrNameChange<int, int, ForecastDurationChangedEvent>>(SyntheticEvent.Tags.ForecastDurationChanged, item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
        public static AnnotatedSyntheticEvent NewAnnotatedOffForecast(DrawAnnotatedEvent<int, int, OffForecastEvent> item) => new Case<DrawAnnotatedEvent<int, int, OffForecastEvent>>(SyntheticEvent.Tags.OffForecast, item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
        public static AnnotatedSyntheticEvent NewAnnotatedActivityWbsNodeChanged(DrawAnnotatedEvent<int, int, ActivityWbsNodeChangedEvent> item) => new Case<DrawAnnotatedEvent<int, int, ActivityWbsNodeChangedEvent>>(SyntheticEvent.Tags.ActivityWbsNodeChanged, item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 11)]
        public static AnnotatedSyntheticEvent NewAnnotatedActivityNameChanged(DrawAnnotatedDurationOrNameChange<int, int, ActivityNameChangedEvent> item) => new Case<DrawAnnotatedDurationOrNameChange<int, int, ActivityNameChangedEvent>>(SyntheticEvent.Tags.ActivityNameChanged, item);

        /// <summary>
        /// The edit array from the matching SyntheticEvent case is wrapped whole, inside the
        /// drawless holder.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 12)]
        public static AnnotatedSyntheticEvent NewAnnotatedCalendarAssignmentEdits(DrawlessAnnotatedEvent<CalendarEditedEvent[], int> item) => new Case<DrawlessAnnotatedEvent<CalendarEditedEvent[], int>>(SyntheticEvent.Tags.CalendarAssignmentEdits, item);

        /// <summary>
        /// The two WBS node cases carry the bare event with no annotation holder.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 13)]
        public static AnnotatedSyntheticEvent NewAnnotatedWbsNodeAddedOrRemoved(WbsNodeAddedOrRemovedEvent item) => new Case<WbsNodeAddedOrRemovedEvent>(SyntheticEvent.Tags.WbsNodeAddedOrRemoved, item);

        [CompilationMapping(SourceConstructFlags.UnionCase, 14)]
        public static AnnotatedSyntheticEvent NewAnnotatedWbsNodeNameChanged(WbsNodeNameChangedEvent item) => new Case<WbsNodeNameChangedEvent>(SyntheticEvent.Tags.WbsNodeNameChanged, item);

        /// <summary>
        /// Case&lt;T&gt; is internal, so code outside this assembly sees only Tag and can't read
        /// Item. Inside, the reader must cast to the T that the factory for that tag used; for
        /// example, tag 7 always holds a DrawAnnotatedDurationOrNameChange&lt;int, int,
        /// OriginalDurationChangedEvent&gt;.
        /// </summary>
        [Serializable]
        internal sealed class Case<T> : AnnotatedSyntheticEvent
        {
            /// <summary>
            /// Set once by the factory from SyntheticEvent.Tags; Case&lt;T&gt; itself checks
            /// neither that it is in range nor that it fits T.
            /// </summary>
            internal readonly int tag;

            internal Case(int tag, T item)
            {
                this.tag = tag;
                Item = item;
            }

            public T Item { get; }
            public override int Tag => tag;
        }
    }

    /// <summary>An event annotated with two draws: (second draw, first draw, event).</summary>
    [Serializable]
    public sealed class DrawAnnotatedEvent<T1, T2, T3>
    {
        /// <summary>
        /// The fields are internal and writable and there is no equality override, so two holders
        /// with equal items are still different objects to Equals.
        /// </summary>
        internal T1 item1;
        internal T2 item2;
        internal T3 item3;

        public DrawAnnotatedEvent(T1 item1, T2 item2, T3 item3)
        {
            this.item1 = item1;
            this.item2 = item2;
            this.item3 = item3;
        }
    }

    /// <summary>The shape of DrawAnnotatedEvent, for the duration and name changes.</summary>
    [Serializable]
    public sealed class DrawAnnotatedDurationOrNameChange<T1, T2, T3>
    {
        /// <summary>
        /// The same layout and construction as DrawAnnotatedEvent; only the type differs, keeping
        /// duration and name annotations apart.
        /// </summary>
        internal T1 item1;
        internal T2 item2;
        internal T3 item3;

        public DrawAnnotatedDurationOrNameChange(T1 item1, T2 item2, T3 item3)
        {
            this.item1 = item1;
            this.item2 = item2;
            this.item3 = item3;
        }
    }

    /// <summary>An event annotated without draws: (event, 0).</summary>
    [Serializable]
    public sealed class DrawlessAnnotatedEvent<T1, T2>
    {
        /// <summary>
        /// Two fields and no draw values; the annotated calendar cases fill item2 with an int.
        /// </summary>
        internal T1 item1;
        internal T2 item2;

        public DrawlessAnnotatedEvent(T1 item1, T2 item2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }
    }
}
