/*
 * Defines the values held by a cache of schedule calculation state, and the routines that build or
 * reposition schedule inputs at a point in a simulation. WbsOutputs groups per-node remaining and
 * actual start and finish arrays with per-node and scratch lists of critical intervals. Each of
 * the three entry structs pairs an (int, int) key, the shape simPtrToKey builds, with a Lazy value
 * and a mutable reader count. ScheduleInputsOutputsCache keeps, for each kind of value, a
 * dictionary from key to a node of a recency linked list and a stack of unused instances; inputs
 * and outputs also have a dictionary of write checkouts. In the four input methods, inputs begin
 * at a period's start state, either built fresh or rewound, and for a simulation pointer the
 * simulation is then played back onto that same instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Da.Shared;
using Microsoft.FSharp.Core;
using Primavera.Scheduling;
using Primavera.Scheduling.Calendars;
using UtilFs;
using UtilFs.Collections;

namespace Da {
    
    // in F# module Da.DelayCalculation
    public static partial class DelayCalculation {
    
        public sealed partial class WbsOutputs : IEquatable<WbsOutputs>, IStructuralEquatable {
        #region Auto-generated members

            /// <summary>
            /// Each argument is stored directly into its field, but the names differ:
            /// nodeDrivingPathsBuffers goes into criticalIntervals and tempDrivingPathsBuffer goes
            /// into tempIntervals. List is a reference type, so the caller and this object share
            /// the same tempIntervals list, and a change made by either side is seen by both.
            /// </summary>
            public WbsOutputs(TypedIndexArray<int> nodeRemStarts, TypedIndexArray<int> nodeRemFinishes, TypedIndexArray<int> nodeActualStarts, TypedIndexArray<int> nodeActualFinishes, TypedIndexArray<List<CriticalInterval>> nodeDrivingPathsBuffers, List<CriticalInterval> tempDrivingPathsBuffer) {
                remStarts = nodeRemStarts;
                remFinishes = nodeRemFinishes;
                actualStarts = nodeActualStarts;
                actualFinishes = nodeActualFinishes;
                criticalIntervals = nodeDrivingPathsBuffers;
                tempIntervals = tempDrivingPathsBuffer;
            }

            /// <summary>
            /// Formats the object with F# structured printing (%+A), which covers every field, so
            /// the length of the text grows with the number of nodes and intervals held.
            /// </summary>
            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WbsOutputs, string>>(new PrintfFormat<FSharpFunc<WbsOutputs, string>, Unit, string, string, WbsOutputs>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Hashes all six fields through the comparer it is given. The List fields are not
            /// arrays or structural types, so they fall back to List's own per-instance hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                if (this != null) {
                    int num = 0;
                    // Fields are folded in from the last one back to the first, each step
                    // computing constant + (fieldHash + (num << 6) + (num >> 2)). With num
                    // starting at 0, the first step is just constant + hash of tempIntervals. The fold is
                    // order-sensitive, so adding, removing or reordering a field changes every
                    // hash.
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<List<CriticalInterval>>(comp, tempIntervals) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<List<CriticalInterval>>>(comp, criticalIntervals) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<int>>(comp, actualFinishes) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<int>>(comp, actualStarts) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<int>>(comp, remFinishes) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<int>>(comp, remStarts) + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }

            /// <summary>
            /// The parameterless overload uses F#'s generic equality comparer, which pairs it with
            /// Equals(object) when instances are used as dictionary or set keys.
            /// </summary>
            public override sealed int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Compares fields in declaration order with the supplied comparer and stops at the
            /// first mismatch. An obj that is not a WbsOutputs, including null, gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                if (this != null) {
                    WbsOutputs obj2 = obj as WbsOutputs;
                    if (obj2 != null) {
                        // remStarts is checked first, so two objects whose first difference lies
                        // in tempIntervals are compared through all six fields before they are
                        // found unequal.
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, remStarts, obj2.remStarts)) {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, remFinishes, obj2.remFinishes)) {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, actualStarts, obj2.actualStarts)) {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, actualFinishes, obj2.actualFinishes)) {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, criticalIntervals, obj2.criticalIntervals)) {
                                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, tempIntervals, obj2.tempIntervals);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// Uses the same field order as the comparer overload, but with F# equivalence-relation
            /// equality in place of a supplied comparer; a null obj gives false. List does not
            /// override Equals, so two objects holding distinct lists with the same contents are
            /// unequal.
            /// </summary>
            public bool Equals(WbsOutputs obj) {
                if (this != null) {
                    if (obj != null) {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(remStarts, obj.remStarts)) {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(remFinishes, obj.remFinishes)) {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(actualStarts, obj.actualStarts)) {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(actualFinishes, obj.actualFinishes)) {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(criticalIntervals, obj.criticalIntervals)) {
                                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(tempIntervals, obj.tempIntervals);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// Routes through the typed Equals, so plain object equality follows the
            /// equivalence-relation semantics; anything that is not a WbsOutputs is unequal.
            /// </summary>
            public override sealed bool Equals(object obj) {
                WbsOutputs obj2 = obj as WbsOutputs;
                if (obj2 != null) {
                    return Equals(obj2);
                }
                return false;
            }
        #endregion
        }
        
        [CompilationMapping(SourceConstructFlags.Closure)]
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        internal static class CriticalIntervalStartComparison {
            /// <summary>
            /// Orders two critical intervals by Start using subtraction: the result is negative
            /// when a starts first, zero on a tie and positive otherwise. Example: starts of 3 and
            /// 7 give -4, so a sorts before b. Two intervals with equal starts compare as 0, and no
            /// other field breaks the tie.
            /// </summary>
            internal static int Invoke(CriticalInterval a, CriticalInterval b) {
                return a.Start - b.Start;
            }
        }
        
        /// <summary>
        /// A cache slot for one set of schedule inputs. The Lazy defers building the inputs until
        /// Value is first read, and numReaders holds a reader count. Because this is a struct it is
        /// copied on every read, including a read from LinkedListNode.Value, so a changed
        /// numReaders reaches the stored entry only after the modified copy is assigned back.
        /// </summary>
        [Serializable]
        public struct InputsCacheEntry : IEquatable<InputsCacheEntry>, IStructuralEquatable {
        #region Auto-generated members

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly ValueTuple<int, int> keyValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Lazy<ScheduleInputs<Types.UnifiedCalendarVersion>> inputsValue;

            /// <summary>
            /// This is the only field that can change after construction, and it is public in
            /// addition to being reachable through the numReaders property.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int numReadersValue;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public ValueTuple<int, int> key => keyValue;

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public Lazy<ScheduleInputs<Types.UnifiedCalendarVersion>> inputs => inputsValue;

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int numReaders {
                get {
                    return numReadersValue;
                }
                // When the entry was read out through a property or a node's Value, this setter
                // changes only that local copy.
                set {
                    numReadersValue = value;
                }
            }

            /// <summary>
            /// Stores the three values as given. The Lazy is not forced here, so no inputs are
            /// built when the entry is created.
            /// </summary>
            public InputsCacheEntry(ValueTuple<int, int> key, Lazy<ScheduleInputs<Types.UnifiedCalendarVersion>> inputs, int numReaders) {
                keyValue = key;
                inputsValue = inputs;
                numReadersValue = numReaders;
            }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<InputsCacheEntry, string>>(new PrintfFormat<FSharpFunc<InputsCacheEntry, string>, Unit, string, string, InputsCacheEntry>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Folds numReaders first, then the Lazy, then the key, with the same constant and
            /// shift mix as WbsOutputs. The key step keeps the constant in num2 but is otherwise
            /// the same. Example: with numReaders 0, the first step gives -1640531527. Because
            /// numReaders is part of the hash, changing it changes the entry's hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                int num = 0;
                num = -1640531527 + (numReadersValue + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Lazy<ScheduleInputs<Types.UnifiedCalendarVersion>>>(comp, inputsValue) + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                ValueTuple<int, int> obj = keyValue;
                return num2 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ValueTuple<int, int>>(comp, obj) + ((num << 6) + (num >> 2)));
            }

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Two entries are equal only when the key, the Lazy instance and numReaders all match,
            /// checked in that order. Lazy does not override Equals, so two separately created Lazy
            /// objects are unequal even if they would produce equal values. A boxed object of any
            /// other type gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                if (obj is InputsCacheEntry) {
                    InputsCacheEntry inputsCacheEntry1 = (InputsCacheEntry)obj;
                    ValueTuple<int, int> obj2 = keyValue;
                    ValueTuple<int, int> key = inputsCacheEntry1.keyValue;
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ValueTuple<int, int>>(comp, obj2, key)) {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Lazy<ScheduleInputs<Types.UnifiedCalendarVersion>>>(comp, inputsValue, inputsCacheEntry1.inputsValue)) {
                            return numReadersValue == inputsCacheEntry1.numReadersValue;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }

            /// <summary>
            /// The typed counterpart, using equivalence-relation equality. Two entries with the
            /// same key and the same Lazy but different reader counts are unequal.
            /// </summary>
            public bool Equals(InputsCacheEntry obj) {
                ValueTuple<int, int> x = keyValue;
                ValueTuple<int, int> y = obj.keyValue;
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ValueTuple<int, int>>(x, y)) {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Lazy<ScheduleInputs<Types.UnifiedCalendarVersion>>>(inputsValue, obj.inputsValue)) {
                        return numReadersValue == obj.numReadersValue;
                    }
                    return false;
                }
                return false;
            }

            public override bool Equals(object obj) {
                if (obj is InputsCacheEntry) {
                    return Equals((InputsCacheEntry)obj);
                }
                return false;
            }
        #endregion
        }
        
        /// <summary>
        /// Has the same layout, hash and equality rules as InputsCacheEntry, but its Lazy defers a
        /// ScheduleCalculationOutputs. It is also a struct, so a changed numReaders has to be
        /// written back to wherever the entry is stored.
        /// </summary>
        [Serializable]
        public struct OutputsCacheEntry : IEquatable<OutputsCacheEntry>, IStructuralEquatable {
        #region Auto-generated members

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly ValueTuple<int, int> keyValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Lazy<ScheduleCalculationOutputs> outputsValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int numReadersValue;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public ValueTuple<int, int> key => keyValue;

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public Lazy<ScheduleCalculationOutputs> outputs => outputsValue;

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int numReaders {
                get {
                    return numReadersValue;
                }
                set {
                    numReadersValue = value;
                }
            }

            /// <summary>
            /// As with the inputs entry, creating this entry does not force the outputs Lazy.
            /// </summary>
            public OutputsCacheEntry(ValueTuple<int, int> key, Lazy<ScheduleCalculationOutputs> outputs, int numReaders) {
                keyValue = key;
                outputsValue = outputs;
                numReadersValue = numReaders;
            }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<OutputsCacheEntry, string>>(new PrintfFormat<FSharpFunc<OutputsCacheEntry, string>, Unit, string, string, OutputsCacheEntry>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Fold order is numReaders, then the Lazy outputs, then the key. Updating the reader
            /// count therefore changes the hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                int num = 0;
                num = -1640531527 + (numReadersValue + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Lazy<ScheduleCalculationOutputs>>(comp, outputsValue) + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                ValueTuple<int, int> obj = keyValue;
                return num2 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ValueTuple<int, int>>(comp, obj) + ((num << 6) + (num >> 2)));
            }

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Compares the key, then the Lazy outputs instance, then numReaders, and rejects any
            /// object that is not an OutputsCacheEntry.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                if (obj is OutputsCacheEntry) {
                    OutputsCacheEntry outputsCacheEntry1 = (OutputsCacheEntry)obj;
                    ValueTuple<int, int> obj2 = keyValue;
                    ValueTuple<int, int> key = outputsCacheEntry1.keyValue;
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ValueTuple<int, int>>(comp, obj2, key)) {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Lazy<ScheduleCalculationOutputs>>(comp, outputsValue, outputsCacheEntry1.outputsValue)) {
                            return numReadersValue == outputsCacheEntry1.numReadersValue;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }

            public bool Equals(OutputsCacheEntry obj) {
                ValueTuple<int, int> x = keyValue;
                ValueTuple<int, int> y = obj.keyValue;
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ValueTuple<int, int>>(x, y)) {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Lazy<ScheduleCalculationOutputs>>(outputsValue, obj.outputsValue)) {
                        return numReadersValue == obj.numReadersValue;
                    }
                    return false;
                }
                return false;
            }

            public override bool Equals(object obj) {
                if (obj is OutputsCacheEntry) {
                    return Equals((OutputsCacheEntry)obj);
                }
                return false;
            }
        #endregion
        }
        
        /// <summary>
        /// Has the same layout and rules as the other two entries, but its Lazy defers a
        /// WbsOutputs. Reading it out of its node also yields a copy.
        /// </summary>
        [Serializable]
        public struct WbsOutputsCacheEntry : IEquatable<WbsOutputsCacheEntry>, IStructuralEquatable {
        #region Auto-generated members

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly ValueTuple<int, int> keyValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Lazy<WbsOutputs> wbsOutputsValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int numReadersValue;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public ValueTuple<int, int> key => keyValue;

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public Lazy<WbsOutputs> wbsOutputs => wbsOutputsValue;

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int numReaders {
                get {
                    return numReadersValue;
                }
                set {
                    numReadersValue = value;
                }
            }

            public WbsOutputsCacheEntry(ValueTuple<int, int> key, Lazy<WbsOutputs> wbsOutputs, int numReaders) {
                keyValue = key;
                wbsOutputsValue = wbsOutputs;
                numReadersValue = numReaders;
            }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WbsOutputsCacheEntry, string>>(new PrintfFormat<FSharpFunc<WbsOutputsCacheEntry, string>, Unit, string, string, WbsOutputsCacheEntry>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Fold order is numReaders, then the Lazy WbsOutputs, then the key, so two entries
            /// that differ only in reader count usually hash differently.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                int num = 0;
                num = -1640531527 + (numReadersValue + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Lazy<WbsOutputs>>(comp, wbsOutputsValue) + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                ValueTuple<int, int> obj = keyValue;
                return num2 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ValueTuple<int, int>>(comp, obj) + ((num << 6) + (num >> 2)));
            }

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Entries are equal only when they share the same key, the same Lazy instance and the
            /// same reader count.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                if (obj is WbsOutputsCacheEntry) {
                    WbsOutputsCacheEntry wbsOutputsCacheEntry1 = (WbsOutputsCacheEntry)obj;
                    ValueTuple<int, int> obj2 = keyValue;
                    ValueTuple<int, int> key = wbsOutputsCacheEntry1.keyValue;
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ValueTuple<int, int>>(comp, obj2, key)) {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Lazy<WbsOutputs>>(comp, wbsOutputsValue, wbsOutputsCacheEntry1.wbsOutputsValue)) {
                            return numReadersValue == wbsOutputsCacheEntry1.numReadersValue;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }

            public bool Equals(WbsOutputsCacheEntry obj) {
                ValueTuple<int, int> x = keyValue;
                ValueTuple<int, int> y = obj.keyValue;
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ValueTuple<int, int>>(x, y)) {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Lazy<WbsOutputs>>(wbsOutputsValue, obj.wbsOutputsValue)) {
                        return numReadersValue == obj.numReadersValue;
                    }
                    return false;
                }
                return false;
            }

            public override bool Equals(object obj) {
                if (obj is WbsOutputsCacheEntry) {
                    return Equals((WbsOutputsCacheEntry)obj);
                }
                return false;
            }
        #endregion
        }
        
        [Serializable]
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        public partial class ScheduleInputsOutputsCache {
            /// <summary>
            /// Passed unchanged to each Simulation.playBackSimulation call made by the input
            /// methods below.
            /// </summary>
            internal Types.UnifiedSchedule<ProcessedCalendar> unifiedSchedule;

            /// <summary>
            /// An int target for input instances, declared alongside the count that
            /// totalInputsInstances reports.
            /// </summary>
            internal int targetInputsInstances;

            /// <summary>
            /// Maps a key to its node in inputsCacheRecency, so one lookup reaches both the entry
            /// and its place in that list without a scan.
            /// </summary>
            internal Dictionary<(int, int), LinkedListNode<InputsCacheEntry>> inputsCache;

            /// <summary>
            /// A linked list whose nodes are the ones that inputsCache points to.
            /// </summary>
            internal LinkedList<InputsCacheEntry> inputsCacheRecency;

            /// <summary>
            /// Keyed like inputsCache, holding an int for each key. totalInputsInstances counts the
            /// keys here, not the sum of those ints.
            /// </summary>
            internal Dictionary<(int, int), int> inputsWriteAccessCheckOuts;

            /// <summary>
            /// Holds input instances that sit outside the cache. An instance from here has the type
            /// that setInputsToSimPtr and setInputsToPeriodStart accept, so it can be repositioned
            /// instead of built anew.
            /// </summary>
            internal Stack<ScheduleInputs<Types.UnifiedCalendarVersion>> inputsUnusedPool;

            internal int targetOutputsInstances;

            /// <summary>
            /// The outputs counterpart of inputsCache: it maps a key to its node in
            /// outputsCacheRecency.
            /// </summary>
            internal Dictionary<(int, int), LinkedListNode<OutputsCacheEntry>> outputsCache;

            internal LinkedList<OutputsCacheEntry> outputsCacheRecency;

            /// <summary>
            /// The outputs counterpart of inputsWriteAccessCheckOuts; totalOutputsInstances counts
            /// its keys.
            /// </summary>
            internal Dictionary<(int, int), int> outputsWriteAccessCheckOuts;

            /// <summary>
            /// The outputs counterpart of inputsUnusedPool.
            /// </summary>
            internal Stack<ScheduleCalculationOutputs> outputsUnusedPool;

            /// <summary>
            /// WbsOutputs have no write-checkout dictionary, so their total is only the cached
            /// entries plus the pooled instances.
            /// </summary>
            internal int targetWbsOutputsInstances;

            /// <summary>
            /// Maps a key to its node in wbsOutputsCacheRecency, following the same pattern as the
            /// inputs and outputs caches.
            /// </summary>
            internal Dictionary<(int, int), LinkedListNode<WbsOutputsCacheEntry>> wbsOutputsCache;

            internal LinkedList<WbsOutputsCacheEntry> wbsOutputsCacheRecency;

            internal Stack<WbsOutputs> wbsOutputsUnusedPool;

            /// <summary>
            /// Forwards to writeDebug on this same instance.
            /// </summary>
            public void PrintDebugInfo() {
                ScheduleInputsOutputsCache scheduleInputsOutputsCache = this;
                scheduleInputsOutputsCache.writeDebug();
            }

            /// <summary>
            /// Counts input instances in three places: cached entries, pooled instances and keys
            /// with write checkouts. Example: 4 cached, 2 pooled and one key checked out with a
            /// value of 3 gives 7, because Dictionary.Count counts keys.
            /// </summary>
            internal int totalInputsInstances() {
                return inputsCache.Count + inputsUnusedPool.Count + inputsWriteAccessCheckOuts.Count;
            }

            /// <summary>
            /// The same three-way sum, applied to outputs.
            /// </summary>
            internal int totalOutputsInstances() {
                return outputsCache.Count + outputsUnusedPool.Count + outputsWriteAccessCheckOuts.Count;
            }

            /// <summary>
            /// A two-way sum, since there is no WbsOutputs write-checkout dictionary to add.
            /// </summary>
            internal int totalWbsOutputsInstances() {
                return wbsOutputsCache.Count + wbsOutputsUnusedPool.Count;
            }

            /// <summary>
            /// Builds the cache key. An absent lastEventIdx becomes -1, so a pointer with no lastEventIdx and periodId 5
            /// maps to (-1, 5). A present lastEventIdx of -1 would map to that same key.
            /// </summary>
            internal ValueTuple<int, int> simPtrToKey(Simulation.SimulationPtr simPtr) {
                return new ValueTuple<int, int>(UtilFs.ValueOption.getOrElse<int>(-1, simPtr.lastEventIdx), simPtr.periodId);
            }

            /// <summary>
            /// Creates a new inputs instance positioned at simPtr. The instance is built first and
            /// then played back.
            /// </summary>
            [CompilationArgumentCounts(new int[] {
                1,
                1
            })]
            internal ScheduleInputs<Types.UnifiedCalendarVersion> createInputsAtSimPtr(CustomizedDataset dataset, Simulation.SimulationPtr simPtr) {
                // Builds inputs at the start of the period taken from
                // simPtr.simulation.diff.periodId, not from simPtr.periodId, which is the value
                // simPtrToKey places in the key.
                ScheduleInputs<Types.UnifiedCalendarVersion> scheduleInputs = createScheduleInputs(dataset, simPtr.simulation.diff.periodId);
                // Playback runs on the freshly built period-start inputs. Its result reaches the
                // caller only through scheduleInputs, the object it receives and this method
                // returns.
                Simulation.playBackSimulation(unifiedSchedule, dataset.snapshots, dataset.analyzed.structures, simPtr, scheduleInputs);
                return scheduleInputs;
            }

            /// <summary>
            /// Builds fresh inputs at a period start with no playback. It is the new-instance
            /// counterpart of setInputsToPeriodStart.
            /// </summary>
            [CompilationArgumentCounts(new int[] {
                1,
                1
            })]
            internal ScheduleInputs<Types.UnifiedCalendarVersion> createInputsAtPeriodStart(CustomizedDataset dataset, int periodId) {
                return createScheduleInputs(dataset, periodId);
            }

            /// <summary>
            /// Repositions an existing inputs instance to simPtr instead of allocating a new one.
            /// Rewinding takes the place of createScheduleInputs, and the same playback follows.
            /// </summary>
            [CompilationArgumentCounts(new int[] {
                1,
                1,
                1
            })]
            internal ScheduleInputs<Types.UnifiedCalendarVersion> setInputsToSimPtr(CustomizedDataset dataset, Simulation.SimulationPtr simPtr, ScheduleInputs<Types.UnifiedCalendarVersion> inputs) {
                // The rewind uses simPtr.simulation.diff.periodId, as createInputsAtSimPtr does,
                // so both methods start playback from the same period's start state.
                rewindScheduleInputs<Types.UnifiedCalendarVersion>(dataset, simPtr.simulation.diff.periodId, inputs);
                Simulation.playBackSimulation(unifiedSchedule, dataset.snapshots, dataset.analyzed.structures, simPtr, inputs);
                // Returns the same object it was given, so a caller can either chain on the result
                // or keep using its own reference.
                return inputs;
            }

            /// <summary>
            /// Unlike the other input methods, this one is generic over the calendar type. It only
            /// rewinds inputs to the start of periodId and returns the same object.
            /// </summary>
            [CompilationArgumentCounts(new int[] {
                1,
                1,
                1
            })]
            internal ScheduleInputs<a> setInputsToPeriodStart<a>(CustomizedDataset dataset, int periodId, ScheduleInputs<a> inputs) {
                rewindScheduleInputs<a>(dataset, periodId, inputs);
                return inputs;
            }
        }
    }
}
