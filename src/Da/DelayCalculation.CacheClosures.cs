/*
 * Manages schedule inputs, schedule outputs and WBS outputs for simulations, either by
 * recalculating into objects that already exist or by allocating new ones and calculating into
 * them. The small closure classes each capture the cache (@this) plus the arguments of one such
 * call, so that a single cache method can be handed on and run later. SimulationPtr values are
 * turned into (int, int) keys, and the check-in closures capture that key and return an object to
 * the cache under it. CacheMode chooses whether the cache is used at all. CalculationProgress and
 * the period closures carry progress-reporting state for simulating a series of diffs.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using Da.Customization;
using Microsoft.FSharp.Core;
using Primavera.Scheduling;
using Primavera.Scheduling.Calendars;
using static Da.Simulation;
using Da.Types;
using static Primavera.Scheduling.Engine;

namespace Da {
  public static partial class DelayCalculation {
    public partial class ScheduleInputsOutputsCache {

      /// <summary>
      /// Runs schedule for the simulation's target using the buffers and forward and backward
      /// passes already held by outputs, then returns that same outputs object, so the caller gets
      /// back whatever schedule wrote into it.
      /// </summary>
      internal ScheduleCalculationOutputs updateOutputs<a>(DiffSimulation simulation, ScheduleInputs<a> inputs,
          ScheduleCalculationOutputs outputs) {
        schedule(simulation.parameters.target, inputs, outputs.buffers, outputs.forwardPass, outputs.backwardPass);
        return outputs;
      }

      /// <summary>
      /// Builds a new outputs object sized from the unified schedule's network dependencies and
      /// durations, then fills it with the same schedule call that updateOutputs makes, so both
      /// paths give results of the same shape.
      /// </summary>
      internal ScheduleCalculationOutputs createUpdatedOutputs<a>(CustomizedDataset dataset, DiffSimulation simulation,
        ScheduleInputs<a> inputs) {
        var unifiedNetwork = unifiedSchedule.network;
        var outputs = createScheduleOutputs(unifiedNetwork.dependencies, unifiedNetwork.durations);
        schedule(simulation.parameters.target, inputs, outputs.buffers, outputs.forwardPass, outputs.backwardPass);
        return outputs;
      }

      /// <summary>
      /// Recalculates into a WbsOutputs the caller already owns and returns that same instance;
      /// outputs must already hold the schedule results for these inputs.
      /// </summary>
      internal WbsOutputs updateWbsOutputs<a>(UnifiedWbs unifiedWbs, int nearCriticalMax,
          ScheduleInputs<a> inputs, ScheduleCalculationOutputs outputs, WbsOutputs wbsOutputs) {
        calculateWbsOutputs(inputs, outputs, unifiedWbs, nearCriticalMax, wbsOutputs);
        return wbsOutputs;
      }

      /// <summary>
      /// Allocates WbsOutputs for unifiedWbs and fills it with the same calculation
      /// updateWbsOutputs runs, so a new object and a reused one end up with the same contents.
      /// </summary>
      internal WbsOutputs createUpdatedWbsOutputs<a>(UnifiedWbs unifiedWbs, int nearCriticalMax,
          ScheduleInputs<a> inputs, ScheduleCalculationOutputs outputs) {
        var wbsOutputs = createWbsOutputs(unifiedWbs);
        calculateWbsOutputs(inputs, outputs, unifiedWbs, nearCriticalMax, wbsOutputs);
        return wbsOutputs;
      }

    }

    /// <summary>
    /// Wraps simPtrToKey as an F# function so the (int, int) key for a SimulationPtr can be
    /// computed wherever a function value is expected.
    /// </summary>
    [Serializable]
    internal sealed class SimPtrToKeyClosure : FSharpFunc<SimulationPtr, ValueTuple<int, int>>
    {
      public ScheduleInputsOutputsCache @this;
      public override ValueTuple<int, int> Invoke(SimulationPtr simPtr)
      {
        return this.@this.simPtrToKey(simPtr);
      }
    }

    /// <summary>
    /// Checks cached inputs back in under the captured key with the flag set to true; the unflagged
    /// form further down differs only in passing false.
    /// </summary>
    [Serializable]
    internal sealed class CheckInInputsFlaggedClosure : FSharpFunc<CachedScheduleInputs, Unit>
    {
      public ScheduleInputsOutputsCache @this;
      public ValueTuple<int, int> key;
      public override Unit Invoke(CachedScheduleInputs cachedInputs)
      {
        this.@this.checkInInputs(true, key, cachedInputs.inputs);
        // null is how the F# unit value is represented, so this is a normal return and not a
        // missing result.
        return null;
      }
    }

    /// <summary>
    /// Counterpart of the flagged inputs closure for outputs: passes true, the captured key and the
    /// outputs held in the cached wrapper.
    /// </summary>
    [Serializable]
    internal sealed class CheckInOutputsFlaggedClosure : FSharpFunc<CachedScheduleOutputs, Unit>
    {
      public ScheduleInputsOutputsCache @this;
      public ValueTuple<int, int> key;
      public override Unit Invoke(CachedScheduleOutputs cachedOutputs)
      {
        this.@this.checkInOutputs(true, key, cachedOutputs.outputs);
        return null;
      }
    }

    /// <summary>
    /// Delays setInputsToSimPtr so that an inputs object the caller supplies is brought to the
    /// state of simPtr only when Invoke runs.
    /// </summary>
    [Serializable]
    internal sealed class SetInputsToSimPtrClosure
    {
      public ScheduleInputsOutputsCache @this;
      public SimulationPtr simPtr;
      public CustomizedDataset dataset;
      public ScheduleInputs<UnifiedCalendarVersion> inputs;
      internal ScheduleInputs<UnifiedCalendarVersion> Invoke()
      {
        return this.@this.setInputsToSimPtr(this.dataset, this.simPtr, this.inputs);
      }
    }

    /// <summary>
    /// Delays createInputsAtSimPtr, which produces new inputs for simPtr instead of reusing an
    /// existing object.
    /// </summary>
    [Serializable]
    internal sealed class CreateInputsAtSimPtrClosure
    {
      public ScheduleInputsOutputsCache @this;
      public SimulationPtr simPtr;
      public CustomizedDataset dataset;
      internal ScheduleInputs<UnifiedCalendarVersion> Invoke()
      {
        return this.@this.createInputsAtSimPtr(this.dataset, this.simPtr);
      }
    }

    /// <summary>
    /// Like SetInputsToSimPtrClosure, but the inputs to reuse are taken from an LRU list node and
    /// not from a field.
    /// </summary>
    [Serializable]
    internal sealed class SetCachedInputsToSimPtrClosure
    {
      public ScheduleInputsOutputsCache @this;
      public SimulationPtr simPtr;
      public CustomizedDataset dataset;
      public LinkedListNode<InputsCacheEntry> lruNode;
      internal ScheduleInputs<UnifiedCalendarVersion> Invoke()
      {
        // ValueRef gives a reference to the entry stored inside the node, so the inputs read here
        // are the ones that node holds at the moment Invoke runs.
        return this.@this.setInputsToSimPtr(this.dataset, this.simPtr, this.lruNode.ValueRef.inputs.Value);
      }
    }

    /// <summary>
    /// Has the same body as CreateInputsAtSimPtrClosure: it creates new inputs for simPtr when no
    /// existing object is reused.
    /// </summary>
    [Serializable]
    internal sealed class CreateInputsAtSimPtrFallbackClosure
    {
      public ScheduleInputsOutputsCache @this;
      public SimulationPtr simPtr;
      public CustomizedDataset dataset;
      internal ScheduleInputs<UnifiedCalendarVersion> Invoke()
      {
        return this.@this.createInputsAtSimPtr(this.dataset, this.simPtr);
      }
    }

    /// <summary>
    /// Checks cached inputs back in under the captured key with the flag false.
    /// </summary>
    [Serializable]
    internal sealed class CheckInInputsUnflaggedClosure : FSharpFunc<CachedScheduleInputs, Unit>
    {
      public ScheduleInputsOutputsCache @this;
      public ValueTuple<int, int> key;
      public override Unit Invoke(CachedScheduleInputs cachedInputs)
      {
        this.@this.checkInInputs(false, key, cachedInputs.inputs);
        return null;
      }
    }

    /// <summary>
    /// Checks cached outputs back in under the captured key with the flag false.
    /// </summary>
    [Serializable]
    internal sealed class CheckInOutputsUnflaggedClosure : FSharpFunc<CachedScheduleOutputs, Unit>
    {
      public ScheduleInputsOutputsCache @this;
      public ValueTuple<int, int> key;
      public override Unit Invoke(CachedScheduleOutputs cachedOutputs)
      {
        this.@this.checkInOutputs(false, key, cachedOutputs.outputs);
        return null;
      }
    }

    /// <summary>
    /// Has the same body as CheckInOutputsUnflaggedClosure: it passes false, the key and the
    /// wrapped outputs.
    /// </summary>
    [Serializable]
    internal sealed class CheckInOutputsUnflaggedAltClosure : FSharpFunc<CachedScheduleOutputs, Unit>
    {
      public ScheduleInputsOutputsCache @this;
      public ValueTuple<int, int> key;
      public override Unit Invoke(CachedScheduleOutputs cachedOutputs)
      {
        this.@this.checkInOutputs(false, key, cachedOutputs.outputs);
        return null;
      }
    }

    /// <summary>
    /// Delays recalculating WBS outputs into the captured wbsOutputs instance, using the schedule
    /// results already in outputs.
    /// </summary>
    [Serializable]
    internal sealed class UpdateWbsOutputsClosure
    {
      public ScheduleInputsOutputsCache @this;
      public CachedScheduleInputs inputs;
      public ScheduleCalculationOutputs outputs;
      public int nearCriticalMax;
      public WbsOutputs wbsOutputs;
      internal WbsOutputs Invoke()
      {
        // unifiedWbs is read from the cache when Invoke runs, not when the closure is built, so
        // the closure always uses the cache's current unified schedule.
        return this.@this.updateWbsOutputs<UnifiedCalendarVersion>(this.@this.unifiedSchedule.unifiedWbs, this.nearCriticalMax, this.inputs.inputs, this.outputs, this.wbsOutputs);
      }
    }

    /// <summary>
    /// Delays building new WBS outputs from the captured inputs and schedule outputs.
    /// </summary>
    [Serializable]
    internal sealed class CreateWbsOutputsClosure
    {
      public ScheduleInputsOutputsCache @this;
      public CachedScheduleInputs inputs;
      public ScheduleCalculationOutputs outputs;
      public int nearCriticalMax;
      internal WbsOutputs Invoke()
      {
        return this.@this.createUpdatedWbsOutputs<UnifiedCalendarVersion>(this.@this.unifiedSchedule.unifiedWbs, this.nearCriticalMax, this.inputs.inputs, this.outputs);
      }
    }

    /// <summary>
    /// Recalculates WBS outputs into the instance held by an LRU list node, so that node's object
    /// is reused rather than a new one allocated.
    /// </summary>
    [Serializable]
    internal sealed class UpdateCachedWbsOutputsClosure
    {
      public ScheduleInputsOutputsCache @this;
      public CachedScheduleInputs inputs;
      public ScheduleCalculationOutputs outputs;
      public int nearCriticalMax;
      public LinkedListNode<WbsOutputsCacheEntry> lruNode;
      internal WbsOutputs Invoke()
      {
        // Reads the wbsOutputs held by the entry inside the node through ValueRef at the time
        // Invoke runs and writes the new results into it.
        return this.@this.updateWbsOutputs<UnifiedCalendarVersion>(this.@this.unifiedSchedule.unifiedWbs, this.nearCriticalMax, this.inputs.inputs, this.outputs, this.lruNode.ValueRef.wbsOutputs.Value);
      }
    }

    /// <summary>
    /// Has the same body as CreateWbsOutputsClosure: it allocates new WBS outputs and calculates
    /// into them.
    /// </summary>
    [Serializable]
    internal sealed class CreateWbsOutputsFallbackClosure
    {
      public ScheduleInputsOutputsCache @this;
      public CachedScheduleInputs inputs;
      public ScheduleCalculationOutputs outputs;
      public int nearCriticalMax;
      internal WbsOutputs Invoke()
      {
        return this.@this.createUpdatedWbsOutputs<UnifiedCalendarVersion>(this.@this.unifiedSchedule.unifiedWbs, this.nearCriticalMax, this.inputs.inputs, this.outputs);
      }
    }

    /// <summary>
    /// Returns inputs, outputs and WBS outputs to the cache together under one key in a single
    /// checkInInputsAndOutputs call.
    /// </summary>
    [Serializable]
    internal sealed class CheckInInputsAndOutputsClosure : FSharpFunc<CachedScheduleInputsAndOutputs, Unit>
    {
      public ScheduleInputsOutputsCache @this;
      public ValueTuple<int, int> key;
      public override Unit Invoke(CachedScheduleInputsAndOutputs csiao)
      {
        this.@this.checkInInputsAndOutputs(key, csiao.inputs, csiao.outputs, csiao.wbsOutputs);
        return null;
      }
    }

    /// <summary>
    /// Generic over the calendar type a; delays updateOutputs into the captured outputs object.
    /// </summary>
    [Serializable]
    internal sealed class UpdateOutputsClosure<a>
    {
      public SimulationPtr simPtr;
      public ScheduleInputs<a> inputs;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ScheduleInputsOutputsCache @this;
      public ScheduleCalculationOutputs outputs;
      internal ScheduleCalculationOutputs Invoke()
      {
        // The simulation is taken from simPtr only when Invoke runs, so it is whatever simPtr
        // points to at that moment.
        return this.@this.updateOutputs<a>(this.simPtr.simulation, this.inputs, this.outputs);
      }
    }

    /// <summary>
    /// Delays createUpdatedOutputs, which allocates fresh outputs for the simulation that simPtr
    /// points to.
    /// </summary>
    [Serializable]
    internal sealed class CreateOutputsClosure<a>
    {
      public CustomizedDataset dataset;
      public SimulationPtr simPtr;
      public ScheduleInputs<a> inputs;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ScheduleInputsOutputsCache @this;
      internal ScheduleCalculationOutputs Invoke()
      {
        return this.@this.createUpdatedOutputs<a>(this.dataset, this.simPtr.simulation, this.inputs);
      }
    }

    /// <summary>
    /// Recalculates into the outputs held by an LRU node's entry, reached through ValueRef, so that
    /// node's object is reused.
    /// </summary>
    [Serializable]
    internal sealed class UpdateCachedOutputsClosure<a>
    {
      public SimulationPtr simPtr;
      public ScheduleInputs<a> inputs;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ScheduleInputsOutputsCache @this;
      public LinkedListNode<OutputsCacheEntry> lruNode;
      internal ScheduleCalculationOutputs Invoke()
      {
        return this.@this.updateOutputs<a>(this.simPtr.simulation, this.inputs, this.lruNode.ValueRef.outputs.Value);
      }
    }

    /// <summary>
    /// Has the same body as CreateOutputsClosure: it allocates and fills new outputs.
    /// </summary>
    [Serializable]
    internal sealed class CreateOutputsFallbackClosure<a>
    {
      public CustomizedDataset dataset;
      public SimulationPtr simPtr;
      public ScheduleInputs<a> inputs;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ScheduleInputsOutputsCache @this;
      internal ScheduleCalculationOutputs Invoke()
      {
        return this.@this.createUpdatedOutputs<a>(this.dataset, this.simPtr.simulation, this.inputs);
      }
    }

    /// <summary>
    /// A two-case choice between using the cache and not using it; each case is a single shared
    /// instance, and equality, ordering and hashing all go only by the tag.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public sealed class CacheMode : IEquatable<DelayCalculation.CacheMode>, IStructuralEquatable,
        IComparable<DelayCalculation.CacheMode>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Tag 0 is UseCache and tag 1 is NoCache; the Is properties and all comparisons read this
      /// value.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;
      /// <summary>
      /// UseCache and NoCache always return these two instances, so callers share them and
      /// reference equality also holds between equal values.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly DelayCalculation.CacheMode _unique_UseCache = new DelayCalculation.CacheMode(0);
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly DelayCalculation.CacheMode _unique_NoCache = new DelayCalculation.CacheMode(1);

      /// <summary>
      /// The constructor is internal, so outside code gets values only through the two static
      /// properties.
      /// </summary>
      [DebuggerNonUserCode]
      internal CacheMode(int _tag) { this._tag = _tag; }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static DelayCalculation.CacheMode UseCache
      {
        get { return _unique_UseCache; }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsUseCache
      {
        [DebuggerNonUserCode]
        get { return this.Tag == 0; }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static DelayCalculation.CacheMode NoCache
      {
        get { return _unique_NoCache; }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsNoCache
      {
        [DebuggerNonUserCode]
        get { return this.Tag == 1; }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Tag
      {
        [DebuggerNonUserCode]
        get { return this._tag; }
      }

      /// <summary>
      /// Used by the DebuggerDisplay attribute, so the debugger shows the case through an F#
      /// structured format string.
      /// </summary>
      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DelayCalculation.CacheMode, string>>(new PrintfFormat<FSharpFunc<DelayCalculation.CacheMode, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      /// <summary>
      /// Uses the F# %+A format, so the case name is printed as text.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DelayCalculation.CacheMode, string>>(new PrintfFormat<FSharpFunc<DelayCalculation.CacheMode, string>, Unit, string, string, DelayCalculation.CacheMode>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders by tag difference: UseCache compared with NoCache gives 0 - 1 = -1, the reverse
      /// gives 1, and equal cases give 0; a null argument sorts first and so gives 1 here.
      /// </summary>
      public int CompareTo(DelayCalculation.CacheMode obj)
      {
        if (this == null)
          return obj == null ? 0 : -1;
        if (obj == null)
          return 1;
        int tag = this._tag;
        int tag2 = obj._tag;
        return tag != tag2 ? tag - tag2 : 0;
      }

      /// <summary>
      /// Casts obj to CacheMode, so an object of any other type makes the cast throw instead of
      /// returning a result.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((DelayCalculation.CacheMode) obj);
      }

      /// <summary>
      /// The comparer argument is not consulted; the result is the same tag difference as the typed
      /// CompareTo.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        DelayCalculation.CacheMode cacheMode = (DelayCalculation.CacheMode) obj;
        if (this == null)
          return cacheMode == null ? 0 : -1;
        if (cacheMode == null)
          return 1;
        int tag = this._tag;
        int tag2 = cacheMode._tag;
        return tag != tag2 ? tag - tag2 : 0;
      }

      /// <summary>
      /// The hash is the tag itself, 0 or 1, which agrees with equality by tag.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        return this == null ? 0 : this._tag;
      }

      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// The comparer argument is ignored; an obj that is not a CacheMode gives false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (this == null)
          return obj == null;
        DelayCalculation.CacheMode cacheMode = obj as DelayCalculation.CacheMode;
        if (cacheMode == null)
          return false;
        int tag = this._tag;
        int tag2 = cacheMode._tag;
        return tag == tag2;
      }

      public bool Equals(DelayCalculation.CacheMode obj)
      {
        if (this == null)
          return obj == null;
        if (obj == null)
          return false;
        int tag = this._tag;
        int tag2 = obj._tag;
        return tag == tag2;
      }

      /// <summary>
      /// Matches the typed Equals, and an argument of another type or null gives false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        DelayCalculation.CacheMode cacheMode = obj as DelayCalculation.CacheMode;
        return cacheMode != null && this.Equals(cacheMode);
      }
    }

    [Serializable]
    public partial struct CalculationProgress : IEquatable<DelayCalculation.CalculationProgress>,
        IStructuralEquatable, IComparable<DelayCalculation.CalculationProgress>, IComparable,
        IStructuralComparable
    {
      /// <summary>
      /// Progress of a staged calculation: stage number, stage count, stage name and a percent,
      /// compared field by field in that order and equal only when all four match.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int _stageNum;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int _stageCount;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string _stageName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int _percent;

      public int stageNum
      {
        get { return this._stageNum; }
      }

      public int stageCount => _stageCount;
      public string stageName => _stageName;
      public int percent => _percent;

      /// <summary>
      /// Stores the values as given, with no check on ranges or on stageNum against stageCount.
      /// </summary>
      public CalculationProgress(int stageNum, int stageCount, string stageName, int percent)
      {
        _stageNum = stageNum;
        _stageCount = stageCount;
        _stageName = stageName;
        _percent = percent;
      }

      public int CompareTo(DelayCalculation.CalculationProgress obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

      public int CompareTo(object obj) => CompareTo((DelayCalculation.CalculationProgress)obj, LanguagePrimitives.GenericComparer);

      /// <summary>
      /// Compares stageNum, then stageCount, then stageName ordinally, then percent; for example
      /// (1, 3, "a", 90) sorts before (1, 3, "b", 10) because the names decide before percent is
      /// looked at.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        var other = (DelayCalculation.CalculationProgress)obj;
        int c = _stageNum.CompareTo(other._stageNum);
        if (c == 0) c = _stageCount.CompareTo(other._stageCount);
        if (c == 0) c = string.CompareOrdinal(_stageName, other._stageName);
        return c != 0 ? c : _percent.CompareTo(other._percent);
      }

      /// <summary>
      /// Folds the fields in the order percent, stageName, stageCount, stageNum, each step adding
      /// the field and the shifted running value to a fixed constant; starting from 0, the first
      /// step gives that constant plus percent, and a null name counts as 0.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        int num = 0;
        num = -1640531527 + (_percent + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((_stageName == null ? 0 : _stageName.GetHashCode()) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_stageCount + ((num << 6) + (num >> 2)));
        return -1640531527 + (_stageNum + ((num << 6) + (num >> 2)));
      }

      public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

      public bool Equals(object obj, IEqualityComparer comp) => obj is DelayCalculation.CalculationProgress other && Equals(other);

      /// <summary>
      /// Names are compared with string.Equals, which is ordinal, in line with the ordinal
      /// CompareTo.
      /// </summary>
      public bool Equals(DelayCalculation.CalculationProgress obj) =>
        _stageNum == obj._stageNum && _stageCount == obj._stageCount && string.Equals(_stageName, obj._stageName) && _percent == obj._percent;

      public override bool Equals(object obj) => obj is DelayCalculation.CalculationProgress other && Equals(other);
    }

    /// <summary>
    /// Called with an index and a diff, it records period idx at fraction 0.0 in the shared
    /// dictionary; the diff argument is not used.
    /// </summary>
    [Serializable]
    internal sealed class AddPeriodClosure : OptimizedClosures.FSharpFunc<int, CustomizedDiff, Unit>
    {
      public Dictionary<int, double> fractionCompleteByPeriod;

      [DebuggerNonUserCode]
      internal AddPeriodClosure(Dictionary<int, double> fractionCompleteByPeriod)
      {
        this.fractionCompleteByPeriod = fractionCompleteByPeriod;
      }

      /// <summary>
      /// Dictionary.Add throws if idx is already a key, so each index may be added only once per
      /// dictionary.
      /// </summary>
      public override Unit Invoke(int idx, CustomizedDiff _arg1)
      {
        this.fractionCompleteByPeriod.Add(idx * 1, 0.0);
        return null;
      }
    }

    [Serializable]
    internal sealed partial class ReportPeriodProgressClosure : FSharpFunc<double, Unit>
    {
      /// <summary>
      /// Holds the state for reporting progress of one period: the percent callback, the shared
      /// per-period fractions, the multiplier invNumPeriods and the periodId whose entry it refers
      /// to.
      /// </summary>
      public FSharpFunc<int, Unit> reportPercent;
      public Dictionary<int, double> fractionCompleteByPeriod;
      public double invNumPeriods;
      public int periodId;

      [DebuggerNonUserCode]
      internal ReportPeriodProgressClosure(
        FSharpFunc<int, Unit> reportPercent,
        Dictionary<int, double> fractionCompleteByPeriod,
        double invNumPeriods,
        int periodId)
      {
        this.reportPercent = reportPercent;
        this.fractionCompleteByPeriod = fractionCompleteByPeriod;
        this.invNumPeriods = invNumPeriods;
        this.periodId = periodId;
      }
    }

    [Serializable]
    internal sealed partial class SimulateDiffClosure : FSharpFunc<CustomizedDiff, DiffSimulation>
    {
      /// <summary>
      /// Holds everything one diff simulation needs: application context, cancellation token, cache
      /// and cache mode, progress callback and shared per-period fractions, dataset, simulation
      /// parameters and a cache-read time counter.
      /// </summary>
      public ApplicationContext appCtx;
      public System.Threading.CancellationToken token;
      public ScheduleInputsOutputsCache cache;
      public DelayCalculation.CacheMode cacheMode;
      public FSharpFunc<int, Unit> reportPercent;
      public CustomizedDataset dataset;
      public Dictionary<int, double> fractionCompleteByPeriod;
      public double invNumPeriods;
      public SimulationParameters simParams;
      /// <summary>
      /// A ref cell, so every closure given the same cell adds to one shared total rather than to
      /// its own copy.
      /// </summary>
      public FSharpRef<long> totalCacheReadMs;

      [DebuggerNonUserCode]
      internal SimulateDiffClosure(
        ApplicationContext appCtx,
        System.Threading.CancellationToken token,
        ScheduleInputsOutputsCache cache,
        DelayCalculation.CacheMode cacheMode,
        FSharpFunc<int, Unit> reportPercent,
        CustomizedDataset dataset,
        Dictionary<int, double> fractionCompleteByPeriod,
        double invNumPeriods,
        SimulationParameters simParams,
        FSharpRef<long> totalCacheReadMs)
      {
        this.appCtx = appCtx;
        this.token = token;
        this.cache = cache;
        this.cacheMode = cacheMode;
        this.reportPercent = reportPercent;
        this.dataset = dataset;
        this.fractionCompleteByPeriod = fractionCompleteByPeriod;
        this.invNumPeriods = invNumPeriods;
        this.simParams = simParams;
        this.totalCacheReadMs = totalCacheReadMs;
      }
    }
  }
}
