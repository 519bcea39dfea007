/*
 * Computes a structural hash for each case of the Msg message union, so two messages of the same
 * case with equal field values give the same number. The parameterless override passes F#'s
 * generic equality comparer to the comparer overload. That overload dispatches on Tag, downcasts
 * to the case's subclass, and folds the tag and then each field into one int. Cases without fields
 * return just their tag. Field values are hashed in three ways: some through their own comparer
 * overload, some through F#'s generic hash intrinsic, and strings, bools and ints directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Elmish;
using static Da.DelayCalculation;
using ElH = Da.Shared.ElementHandle;
using Newtonsoft.Json;
using Da.Shared;

namespace Da {
    public static partial class Program {
        public partial class Msg : IEquatable<Msg>, System.Collections.IStructuralEquatable {
            /// <summary>
            /// Sealed, so no case subclass can replace it. Passing GenericEqualityComparer means
            /// fields that take the comparer are hashed by F# structural rules rather than by
            /// reference.
            /// </summary>
            public sealed override int GetHashCode() => GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            /// <summary>
            /// Each case seeds hash with its tag and then mixes fields one at a time as hash =
            /// -1640531527 + (fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)). The shifts make
            /// the result depend on mixing order, so the field order in each case must stay as it
            /// is. Overflow wraps under C#'s default unchecked arithmetic. GetHashCode must agree
            /// with Equals, so any field compared for equality has to be mixed in here.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp) {
                if (this == null)
                    return 0;
                // Every branch with fields overwrites this with its tag before mixing. Cases whose
                // field values hash alike still start from different seeds.
                var hash = 0;
                // Each branch casts with as plus the null-forgiving operator. This assumes Tag
                // always matches the runtime subclass; if they disagreed, the cast would be null
                // and the first field access would throw.
                switch(this.Tag) {
                    case 35:
                        var edit = (this as Msg.EditNearCritical)!;
                        hash = 35;
                        // GenericHashWithComparerIntrinsic hashes F# values such as arrays, lists
                        // and tuples element by element using comp, instead of using their
                        // reference identity.
                        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, edit.item) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    case 49: {
                        var sort = this as Msg.ChangeRevisionSortKey;
                        hash = 49;
                        // Fields are folded from the last one (item3) back to the first (item1);
                        // the same backwards order is used in every multi-field case below.
                        hash = -1640531527 + (sort!.item3.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        // _keyNumber is an int, so its raw value is added with no hashing call.
                        hash = -1640531527 + (sort._keyNumber + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (sort.item1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 50: {
                        var sort = this as Msg.ChangeRevisionSortKeyDirection;
                        hash = 50;
                        // This has the same layout as ChangeRevisionSortKey, but the seed 50
                        // separates the two cases when their three fields are equal.
                        hash = -1640531527 + (sort!.item3.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (sort._keyNumber + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (sort.item1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 4: {
                        var changePane = this as Msg.DatasetManagement;
                        hash = 4;
                        hash = -1640531527 + (changePane!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 5: {
                        var datasetChanged = this as Msg.DatasetInitialized;
                        hash = 5;
                        hash = -1640531527 + (datasetChanged!.item5.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        // item4, item2 and item1 go through the generic intrinsic, while item5
                        // uses its own comparer overload.
                        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, datasetChanged.item4) + ((hash << 6) + (hash >> 2)));
                        var text = datasetChanged.item3;
                        // The string is hashed with its own GetHashCode, without comp, and a null
                        // string adds 0 instead of throwing.
                        hash = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, datasetChanged.item2) + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, datasetChanged.item1) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 56: {
                        var datasetChanged = this as Msg.CompoundMsg;
                        hash = 56;
                        // CompoundMsg's single item is hashed through the generic intrinsic, so a
                        // collection payload is hashed by its contents.
                        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, datasetChanged!.item) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 29: {
                        var changePane = this as Msg.SetShowDelayAnnotations;
                        hash = 29;
                        // A bool adds 1 or 0. For SetShowDelayAnnotations(true): 29 << 6 is 1856
                        // and 29 >> 2 is 7, so hash = -1640531527 + (1 + 1856 + 7) = -1640529663.
                        // With false the result is one lower.
                        hash = -1640531527 + ((changePane!.item ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 30: {
                        var changePane = this as Msg.SetNodeExpansion;
                        hash = 30;
                        hash = -1640531527 + ((changePane!.item2 ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        // item1 is an int and is added directly, after the bool item2 in keeping
                        // with the backwards field order.
                        hash = -1640531527 + (changePane.item1 + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 31: {
                        var changePane = this as Msg.SetIsFindActive;
                        hash = 31;
                        // Each flag is mixed in separately. The first flag also changes the
                        // shifted hash that the second step adds, so (true, false) and (false,
                        // true) give different results.
                        hash = -1640531527 + ((changePane!._openSearchAutomatically ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + ((changePane._isActive ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 32: {
                        var changePane = this as Msg.SetActivityToFind;
                        hash = 32;
                        hash = -1640531527 + ((changePane!._focusOnActivity ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (changePane.item1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 33: {
                        var changePane = this as Msg.SetTargetActivityView;
                        hash = 33;
                        hash = -1640531527 + (changePane!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 28: {
                        var changePane = this as Msg.SetPartitionScheme;
                        hash = 28;
                        hash = -1640531527 + (changePane!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 27: {
                        var setIsLegendPaneExpanded = this as Msg.SetIsLegendPaneExpanded;
                        hash = 27;
                        // The Gantt and legend toggles below all hash the same way: seed, then 1
                        // or 0. Only the tag tells them apart.
                        hash = -1640531527 + ((setIsLegendPaneExpanded!.item ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 18: {
                        var setIsLegendPaneExpanded = this as Msg.SetGanttIsFilteringEnabled;
                        hash = 18;
                        hash = -1640531527 + ((setIsLegendPaneExpanded!.item ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 16: {
                        var setIsLegendPaneExpanded = this as Msg.SetGanttSortFieldIsAscending;
                        hash = 16;
                        hash = -1640531527 + ((setIsLegendPaneExpanded!.item ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 19: {
                        var setIsLegendPaneExpanded = this as Msg.SetGanttMustAllFiltersMatch;
                        hash = 19;
                        hash = -1640531527 + ((setIsLegendPaneExpanded!.item ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 17: {
                        var setIsLegendPaneExpanded = this as Msg.SetGanttIsGroupedByWbs;
                        hash = 17;
                        hash = -1640531527 + ((setIsLegendPaneExpanded!.item ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 21: {
                        var setIsLegendPaneExpanded = this as Msg.SetGanttShowExceptionLines;
                        hash = 21;
                        hash = -1640531527 + ((setIsLegendPaneExpanded!.item ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 20: {
                        var setIsLegendPaneExpanded = this as Msg.SetGanttFilterIsActive;
                        hash = 20;
                        // item2 is mixed before item1, and item1 goes through its comparer
                        // overload.
                        hash = -1640531527 + ((setIsLegendPaneExpanded!.item2 ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (setIsLegendPaneExpanded.item1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 26: {
                        var setIsLegendPaneExpanded = this as Msg.SetColorsMode;
                        hash = 26;
                        hash = -1640531527 + (setIsLegendPaneExpanded!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 25: {
                        var setIsLegendPaneExpanded = this as Msg.SetLabelsMode;
                        hash = 25;
                        hash = -1640531527 + (setIsLegendPaneExpanded!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 47: {
                        var goTo = this as Msg.GoToNetworkActivity;
                        hash = 47;
                        hash = -1640531527 + (goTo!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    // Cases with no fields return their tag unchanged, so each one gets its own
                    // fixed hash.
                    case 45:
                        return 45;
                    case 46:
                        return 46;
                    case 54:
                        return 54;
                    case 34:
                        return 34;
                    case 36:
                        return 36;
                    case 37:
                        return 37;
                    case 38:
                        return 38;
                    case 51:
                        return 51;
                    case 52:
                        return 52;
                    case 57:
                        return 57;
                    // Tag 0 returns 0, the same value as the null check at the top.
                    case 0:
                        return 0;
                    case 1:
                        return 1;
                    case 3:
                        return 3;
                    case 11:
                        return 11;
                    case 10:
                        return 10;
                    case 13:
                        return 13;
                    case 8: {
                        var selectScreen = this as Msg.SelectScreen;
                        hash = 8;
                        // SelectScreen mixes its single item through the comparer overload after
                        // seeding with 8.
                        hash = -1640531527 + (selectScreen!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 48:
                        var gantt = this as Msg.GoToGanttActivity;
                        hash = 48;
                        // _focusBehavior is mixed before item1 and is hashed through the comparer.
                        hash = -1640531527 + (gantt!._focusBehavior.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (gantt.item1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    case 40: {
                        var setIsLegendPaneExpanded = this as Msg.UpdateGanttColumns;
                        hash = 40;
                        // UpdateGanttColumns' item goes through the generic intrinsic, so a column
                        // collection is hashed by its contents in order.
                        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, setIsLegendPaneExpanded!.item) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 39: {
                        var changePane = this as Msg.UpdatePanes;
                        hash = 39;
                        // UpdatePanes mixes _state, then _setting, then item1. _state and item1
                        // are hashed through comp.
                        hash = -1640531527 + (changePane!._state.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        var setting = changePane._setting;
                        // Like the string in DatasetInitialized, _setting bypasses comp, and null
                        // adds 0.
                        hash = -1640531527 + ((setting == null ? 0 : setting.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (changePane.item1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 55: {
                        var error = this as Msg.ErrorOccurred;
                        hash = 55;
                        // ErrorOccurred's item goes through the generic intrinsic rather than a
                        // direct GetHashCode call.
                        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, error!.item) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 44: {
                        var setIsLegendPaneExpanded = this as Msg.SetAnnotationPages;
                        hash = 44;
                        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, setIsLegendPaneExpanded!.item) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 43: {
                        var selectNetNode = this as Msg.SelectNetworkNode;
                        hash = 43;
                        // SelectNetworkNode's item is an int added as is. For item 5 the step is
                        // -1640531527 + (5 + 2752 + 10), since 43 << 6 is 2752 and 43 >> 2 is 10.
                        hash = -1640531527 + (selectNetNode!.item + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 12: {
                        var exported = this as Msg.OnReportExportComplete;
                        hash = 12;
                        hash = -1640531527 + (exported!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 9: {
                        var goTo = this as Msg.GoToReportSection;
                        hash = 9;
                        // _sectionId is also an int and adds its raw value with no hashing call.
                        hash = -1640531527 + (goTo!._sectionId + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 41: {
                        var analysisCompleted = this as Msg.ReanalysisCompletedAfterTargetChanged;
                        hash = 41;
                        // ReanalysisCompletedAfterTargetChanged and
                        // ReanalysisCompletedAfterNearCriticalEdit use the same single-field mix.
                        // Only their seeds, 41 and 42, separate equal payloads.
                        hash = -1640531527 + (analysisCompleted!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 42: {
                        var analysisCompleted = this as Msg.ReanalysisCompletedAfterNearCriticalEdit;
                        hash = 42;
                        hash = -1640531527 + (analysisCompleted!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 15: {
                        var setIsLegendPaneExpanded = this as Msg.SetGanttSortField;
                        hash = 15;
                        hash = -1640531527 + (setIsLegendPaneExpanded!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 24:
                        return 24;
                    case 7: {
                        var select = this as Msg.SelectTimelineNode;
                        hash = 7;
                        // SelectTimelineNode hashes its item through the comparer overload.
                        hash = -1640531527 + (select!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    case 22:
                        return 22;
                    case 23:
                        return 23;
                    case 6: {
                        var cancel = this as Msg.CancelDatasetProcessing;
                        hash = 6;
                        // CancelDatasetProcessing follows the same single-field pattern with seed
                        // 6.
                        hash = -1640531527 + (cancel!.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    default:
                        // Tags without a case above, such as 2, 14 or 53, return _tag, so no field
                        // of such a case enters the hash.
                        return _tag;
                }
            }
        }
    }
}
