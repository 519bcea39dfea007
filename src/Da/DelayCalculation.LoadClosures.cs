/*
 * Supplies structural equality, hashing and printing for two record types, plus the small
 * stateless or context-carrying function objects used while loading schedule snapshots.
 * PartitionedDataset and UnificationActivity combine field hashes in a fixed order and compare
 * field by field, stopping at the first mismatch. The snapshot helpers pull data dates and file
 * paths out of snapshot records. LoadSnapshot turns a cache-keyed snapshot into a parsed schedule
 * or a LoadFailure, adding its timings to shared counters. CombineDates folds optional dates down
 * to the earliest one, and the FormatClosure chain applies a four-argument curried formatter one
 * argument at a time.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using Da.Shared;
using Primavera.Scheduling.Calendars;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Microsoft.FSharp.Core.ByRefKinds;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using static Microsoft.FSharp.Core.Operators;
using static Microsoft.FSharp.Collections.ListModule;
using static Microsoft.FSharp.Core.OptionModule;
using static Microsoft.FSharp.Core.NumericLiterals;
using static Microsoft.FSharp.Core.PrintfModule;

namespace Da
{
  /// <summary>
  /// Module for functions and values relating to the delay calculation.
  /// </summary>
  public static partial class DelayCalculation
  {
    public sealed partial class PartitionedDataset : IEquatable<PartitionedDataset>, IStructuralEquatable
    {
      /// <summary>
      /// Renders the record with the "%+A" structured format, which prints field names next to
      /// their values.
      /// </summary>
      public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PartitionedDataset, string>>(new PrintfFormat<FSharpFunc<PartitionedDataset, string>, Unit, string, string, PartitionedDataset>("%+A")).Invoke(this);

      /// <summary>
      /// Mixes the nine field hashes in a fixed order, from _time to _simulated. Equals compares
      /// the same nine fields, so records that are equal under the same comparer hash alike.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        var x = this;
        if (x == null)
          return 0;
        else
        {
          int num = 0;
          // Each step adds the constant, the field hash and the previous value shifted left by 6
          // and right by 2. Starting from num = 0 the first step gives the constant plus
          // hash(_time), so every later field's contribution depends on all earlier ones and their
          // order.
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TimeSpan>(comp, _time) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<ReadOnlyMemory<CalendarWorkingInterval>>>(comp, _calendarWorkingIntervals) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (_timelineIntervalsAndInstants.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Da.Timeline>(comp, _timeline) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (_unified.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (_diffed.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (_analyzed.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<CustomizedDataset>(comp, _customized) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (_simulated.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          return num;
        }
      }

      /// <summary>
      /// Delegates to the comparer overload with the generic equality comparer, so it matches
      /// Equals(object) under that comparer.
      /// </summary>
      public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// Any object that is not a PartitionedDataset is unequal. Otherwise the fields are checked
      /// in the reverse of the hashing order, starting with _simulated, and the first mismatch
      /// returns false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        var x = this;
        if (x == null)
          return obj == null;
        else if (obj is PartitionedDataset)
        {
          var x_1 = x;
          var y = (PartitionedDataset)obj;
          // Fields that have their own structural Equals take the comparer directly; the rest go
          // through the generic comparer-aware equality.
          if (x_1._simulated.Equals(y._simulated, comp))
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<CustomizedDataset>(comp, x_1._customized, y._customized))
              if (x_1._analyzed.Equals(y._analyzed, comp))
                if (x_1._diffed.Equals(y._diffed, comp))
                  if (x_1._unified.Equals(y._unified, comp))
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Da.Timeline>(comp, x_1._timeline, y._timeline))
                      if (x_1._timelineIntervalsAndInstants.Equals(y._timelineIntervalsAndInstants, comp))
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<ReadOnlyMemory<CalendarWorkingInterval>>>(comp, x_1._calendarWorkingIntervals, y._calendarWorkingIntervals))
                          return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TimeSpan>(comp, x_1._time, y._time);
                        else
                          return false;
                      else
                        return false;
                    else
                      return false;
                  else
                    return false;
                else
                  return false;
              else
                return false;
            else
              return false;
          else
            return false;
        }
        else
          return false;
      }

      /// <summary>
      /// Same field order as the comparer overload, but it uses each field's plain Equals or
      /// generic equality with no comparer; a null argument yields false.
      /// </summary>
      public bool Equals(PartitionedDataset obj)
      {
        var x = this;
        if (x == null)
          return obj == null;
        else if (obj != null)
        {
          var x_1 = x;
          var y = obj;
          if (x_1._simulated.Equals(y._simulated))
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<CustomizedDataset>(x_1._customized, y._customized))
              if (x_1._analyzed.Equals(y._analyzed))
                if (x_1._diffed.Equals(y._diffed))
                  if (x_1._unified.Equals(y._unified))
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Da.Timeline>(x_1._timeline, y._timeline))
                      if (x_1._timelineIntervalsAndInstants.Equals(y._timelineIntervalsAndInstants))
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<ReadOnlyMemory<CalendarWorkingInterval>>>(x_1._calendarWorkingIntervals, y._calendarWorkingIntervals))
                          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TimeSpan>(x_1._time, y._time);
                        else
                          return false;
                      else
                        return false;
                    else
                      return false;
                  else
                    return false;
                else
                  return false;
              else
                return false;
            else
              return false;
          else
            return false;
        }
        else
          return false;
      }

      /// <summary>
      /// A non-PartitionedDataset argument becomes null through "as", and the typed overload then
      /// returns false.
      /// </summary>
      public sealed override bool Equals(object obj) => this.Equals(obj as PartitionedDataset);
    }

    /// <summary>
    /// Mutable record used for unification. code, names and predecessors are read-only references,
    /// while earliestActualFinish and visitState can be reassigned. All five feed equality and
    /// hashing, so setting either settable field changes GetHashCode.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class UnificationActivity : IEquatable<UnificationActivity>, IStructuralEquatable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string codeField;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal HashSet<string> namesField;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public DateTime earliestActualFinishField;

      /// <summary>
      /// Each entry pairs a predecessor activity with the relationship type linking it to this one.
      /// The getter exposes the same List, so callers can add entries in place.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal List<(UnificationActivity, Primavera.RelationshipType)> predecessorsField;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public VisitState visitStateField;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string code { get { return this.codeField; } }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public HashSet<string> names { get { return this.namesField; } }

      /// <summary>
      /// Settable, so the value can be updated after construction; it takes part in Equals and
      /// GetHashCode.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public DateTime earliestActualFinish { get { return this.earliestActualFinishField; } set { this.earliestActualFinishField = value; } }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public List<(UnificationActivity, Primavera.RelationshipType)> predecessors { get { return this.predecessorsField; } }

      /// <summary>
      /// Settable like earliestActualFinish and likewise part of equality and hashing.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public VisitState visitState { get { return this.visitStateField; } set { this.visitStateField = value; } }

      /// <summary>
      /// Stores the given set and list references directly, so later changes made through the
      /// caller's references show up in this record.
      /// </summary>
      public UnificationActivity(string code, HashSet<string> names, DateTime earliestActualFinish, List<(UnificationActivity, Primavera.RelationshipType)> predecessors, VisitState visitState)
      {
        this.codeField = code;
        this.namesField = names;
        this.earliestActualFinishField = earliestActualFinish;
        this.predecessorsField = predecessors;
        this.visitStateField = visitState;
      }

      public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<UnificationActivity, string>>(new PrintfFormat<FSharpFunc<UnificationActivity, string>, Unit, string, string, UnificationActivity>("%+A")).Invoke(this);

      public int GetHashCode(IEqualityComparer comp)
      {
        var x = this;
        if (x == null)
          return 0;
        else
        {
          int num = 0;
          // Mixes fields in reverse declaration order, from visitState to code, with the same
          // shift-and-add step as PartitionedDataset.
          num = -1640531527 + (x.visitStateField.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<List<(UnificationActivity, Primavera.RelationshipType)>>(comp, x.predecessorsField) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, x.earliestActualFinishField) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<HashSet<string>>(comp, x.namesField) + ((num << 6) + (num >> 2)));
          // code is hashed with string.GetHashCode instead of the comparer, and a null code
          // contributes 0.
          num = -1640531527 + ((x.codeField != null ? x.codeField.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
          return num;
        }
      }

      public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// Checks code, names, earliestActualFinish, predecessors and visitState in that order; a
      /// non-UnificationActivity argument is unequal.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        var x = this;
        if (x == null)
          return obj == null;
        else if (obj is UnificationActivity)
        {
          var x_1 = x;
          var y = (UnificationActivity)obj;
          // string.Equals is an ordinal comparison that treats two null codes as equal;
          // DateTime.Equals compares ticks only, ignoring Kind.
          if (string.Equals(x_1.codeField, y.codeField))
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<HashSet<string>>(comp, x_1.namesField, y.namesField))
              if (DateTime.Equals(x_1.earliestActualFinishField, y.earliestActualFinishField))
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<List<(UnificationActivity, Primavera.RelationshipType)>>(comp, x_1.predecessorsField, y.predecessorsField))
                  return x_1.visitStateField.Equals(y.visitStateField, comp);
                else
                  return false;
              else
                return false;
            else
              return false;
          else
            return false;
        }
        else
          return false;
      }

      /// <summary>
      /// Typed overload with the same field order, using generic equality without a comparer; a
      /// null argument returns false.
      /// </summary>
      public bool Equals(UnificationActivity obj)
      {
        var x = this;
        if (x == null)
          return obj == null;
        else if (obj != null)
        {
          var x_1 = x;
          var y = obj;
          if (string.Equals(x_1.codeField, y.codeField))
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<HashSet<string>>(x_1.namesField, y.namesField))
              if (DateTime.Equals(x_1.earliestActualFinishField, y.earliestActualFinishField))
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<List<(UnificationActivity, Primavera.RelationshipType)>>(x_1.predecessorsField, y.predecessorsField))
                  return x_1.visitStateField.Equals(y.visitStateField);
                else
                  return false;
              else
                return false;
            else
              return false;
          else
            return false;
        }
        else
          return false;
      }

      /// <summary>
      /// Objects of any other type become null and compare unequal.
      /// </summary>
      public sealed override bool Equals(object obj) => this.Equals(obj as UnificationActivity);
    }

    [Serializable]
    internal sealed class SnapshotDataDate : FSharpFunc<SnapshotToLoad, DateTime>
    {
      [DebuggerNonUserCode]
      internal SnapshotDataDate()
      {
      }

      /// <summary>
      /// Extracts the data date from the snapshot's project info, giving a date key for snapshots.
      /// </summary>
      public override DateTime Invoke(SnapshotToLoad s) => s.projectInfo.dataDate;

      internal static readonly SnapshotDataDate Instance = new SnapshotDataDate();
    }

    [Serializable]
    internal sealed partial class ReadSnapshotFile : FSharpFunc<string, Tuple<string, SnapshotFile<byte[], DateTime, long>>>
    {
      [DebuggerNonUserCode]
      internal ReadSnapshotFile()
      {
      }

      /// <summary>
      /// The type has no fields, so a single shared Instance can be reused.
      /// </summary>
      internal static readonly ReadSnapshotFile Instance = new ReadSnapshotFile();
    }

    [Serializable]
    internal sealed class SnapshotFilePath : FSharpFunc<SnapshotToLoad, string>
    {
      [DebuggerNonUserCode]
      internal SnapshotFilePath()
      {
      }

      /// <summary>
      /// Extracts the snapshot's file path from its project info.
      /// </summary>
      public override string Invoke(SnapshotToLoad s) => s.projectInfo.filePath;

      internal static readonly SnapshotFilePath Instance = new SnapshotFilePath();
    }

    [Serializable]
    internal sealed class FileEntryIdentity : FSharpFunc<Tuple<string, SnapshotFile<byte[], DateTime, long>>, Tuple<string, SnapshotFile<byte[], DateTime, long>>>
    {
      [DebuggerNonUserCode]
      internal FileEntryIdentity()
      {
      }

      /// <summary>
      /// Returns the (path, file) pair unchanged, for places that need a mapping function but no
      /// transformation.
      /// </summary>
      public override Tuple<string, SnapshotFile<byte[], DateTime, long>> Invoke(Tuple<string, SnapshotFile<byte[], DateTime, long>> x) => x;

      internal static readonly FileEntryIdentity Instance = new FileEntryIdentity();
    }

    [Serializable]
    internal sealed class CachedSnapshotDataDate : FSharpFunc<CacheKeyedSnapshot<Guid, SnapshotToLoad>, DateTime>
    {
      [DebuggerNonUserCode]
      internal CachedSnapshotDataDate()
      {
      }

      /// <summary>
      /// Same data-date extraction as SnapshotDataDate, reached through the cache-keyed wrapper's
      /// snapshot.
      /// </summary>
      public override DateTime Invoke(CacheKeyedSnapshot<Guid, SnapshotToLoad> s) => s.snapshot.projectInfo.dataDate;

      internal static readonly CachedSnapshotDataDate Instance = new CachedSnapshotDataDate();
    }

    [Serializable]
    internal sealed class LoadSnapshot : FSharpFunc<CacheKeyedSnapshot<Guid, SnapshotToLoad>, FSharpResult<Primavera.XerParser.Output, LoadFailure>>
    {
      /// <summary>
      /// Captured load context: the application context supplies the parsed-schedule cache, token
      /// and parseOptions go to the parser, and the two ref cells are shared timing totals in
      /// milliseconds.
      /// </summary>
      public Types.ApplicationContext appCtx;
      public System.Threading.CancellationToken token;
      public Primavera.XerParser.Options parseOptions;
      /// <summary>
      /// Several invocations may add to these totals; each update locks the ref cell itself, so all
      /// users of the same cell are serialized.
      /// </summary>
      public FSharpRef<long> totalParsedRead;
      public FSharpRef<long> totalCycleDetect;

      [DebuggerNonUserCode]
      internal LoadSnapshot(Types.ApplicationContext appCtx, System.Threading.CancellationToken token, Primavera.XerParser.Options parseOptions, FSharpRef<long> totalParsedRead, FSharpRef<long> totalCycleDetect)
      {
        this.appCtx = appCtx;
        this.token = token;
        this.parseOptions = parseOptions;
        this.totalParsedRead = totalParsedRead;
        this.totalCycleDetect = totalCycleDetect;
      }

      /// <summary>
      /// Returns a cached parse when there is one, otherwise parses the snapshot. The result is
      /// rejected as ParseError, UsesUnsupportedFeatures or HasCycle, in that order, else returned
      /// as Ok.
      /// </summary>
      public override FSharpResult<Primavera.XerParser.Output, LoadFailure> Invoke(CacheKeyedSnapshot<Guid, SnapshotToLoad> s)
      {
        FSharpResult<Primavera.XerParser.Output, Primavera.XerParser.ParseScheduleError> scheduleOutput;
        {
          // This stopwatch covers only the project-info conversion and the cache lookup; a fresh
          // parse on a miss runs after sw.Stop, so its time is not added to totalParsedRead.
          var sw = System.Diagnostics.Stopwatch.StartNew();
          var info = Helpers.convertToProjectInfo(s.snapshot.projectInfo);
          // The lookup is keyed by both the converted project info and the snapshot's cacheId.
          var valueOpt = Database.tryReadCachedParsedSchedule(appCtx.parsedSchedules, info, s.cacheId);
          sw.Stop();
          lock (totalParsedRead)
            totalParsedRead.Value += sw.ElapsedMilliseconds;
          // A cache hit is wrapped in Ok so both sources share one result type. A miss parses with
          // the cancellation token and options, and may return a ParseScheduleError.
          scheduleOutput = valueOpt.IsSome ? FSharpResult<Primavera.XerParser.Output, Primavera.XerParser.ParseScheduleError>.NewOk(valueOpt.Value) : Primavera.XerParser.ParseSchedule(token, parseOptions, info);
        }
        if (scheduleOutput.IsError)
        {
          var e = scheduleOutput.ErrorValue;
          // Wraps the parser's error in LoadFailure so callers handle a single failure type.
          return FSharpResult<Primavera.XerParser.Output, DelayCalculation.LoadFailure>.NewError(DelayCalculation.LoadFailure.NewParseError(e));
        }
        else
        {
          var output = scheduleOutput.ResultValue;
          // Feature acceptance is checked before cycle detection, so schedules with unsupported
          // features are rejected without paying for the cycle search, cached or freshly parsed
          // alike.
          if (advancedFeaturesAreAcceptable(output.AdvancedFeatureStats))
          {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            // Only the cycle search is timed here, and its milliseconds go to totalCycleDetect
            // under that cell's lock.
            var valueOpt = Primavera.Scheduling.EngineHelpers.DetectCycle(output.Schedule);
            sw.Stop();
            lock (totalCycleDetect)
              totalCycleDetect.Value += sw.ElapsedMilliseconds;
            if (valueOpt.IsSome)
            {
              var q = valueOpt.Value;
              // A found cycle is carried in the HasCycle failure, so the caller gets the cycle,
              // not just a flag.
              return FSharpResult<Primavera.XerParser.Output, DelayCalculation.LoadFailure>.NewError(DelayCalculation.LoadFailure.NewHasCycle(q));
            }
            else
              return FSharpResult<Primavera.XerParser.Output, DelayCalculation.LoadFailure>.NewOk(output);
          }
          else
            return FSharpResult<Primavera.XerParser.Output, DelayCalculation.LoadFailure>.NewError(DelayCalculation.LoadFailure.NewUsesUnsupportedFeatures(output.AdvancedFeatureStats));
        }
      }
    }

    [Serializable]
    internal sealed class LoadResultIdentity : FSharpFunc<FSharpResult<Primavera.XerParser.Output, LoadFailure>, FSharpResult<Primavera.XerParser.Output, LoadFailure>>
    {
      [DebuggerNonUserCode]
      internal LoadResultIdentity()
      {
      }

      /// <summary>
      /// Passes a load result through unchanged.
      /// </summary>
      public override FSharpResult<Primavera.XerParser.Output, LoadFailure> Invoke(FSharpResult<Primavera.XerParser.Output, LoadFailure> x) => x;

      internal static readonly LoadResultIdentity Instance = new LoadResultIdentity();
    }

    /// <summary>
    /// Innermost link of the formatter chain: it forwards the last int argument to the wrapped
    /// function and returns the finished string.
    /// </summary>
    [Serializable]
    internal sealed class FormatClosure4 : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> clo4;

      [DebuggerNonUserCode]
      internal FormatClosure4(FSharpFunc<int, string> clo4)
      {
        this.clo4 = clo4;
      }

      public override string Invoke(int arg40) => this.clo4.Invoke(arg40);
    }

    [Serializable]
    internal sealed class FormatClosure3 : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> clo3;

      [DebuggerNonUserCode]
      internal FormatClosure3(FSharpFunc<string, FSharpFunc<int, string>> clo3)
      {
        this.clo3 = clo3;
      }

      /// <summary>
      /// Applies the string argument, then wraps the remaining int-to-string function in
      /// FormatClosure4.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(string arg30)
      {
        var fclo = this.clo3.Invoke(arg30);
        return new DelayCalculation.FormatClosure4(fclo);
      }
    }

    [Serializable]
    internal sealed class FormatClosure2 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> clo2;

      [DebuggerNonUserCode]
      internal FormatClosure2(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> clo2)
      {
        this.clo2 = clo2;
      }

      /// <summary>
      /// Applies the int argument, then wraps the remaining string-int function in FormatClosure3.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int arg20)
      {
        var fclo = this.clo2.Invoke(arg20);
        return new DelayCalculation.FormatClosure3(fclo);
      }
    }

    /// <summary>
    /// Outer link of a curried string, int, string, int formatter. For example,
    /// Invoke("a").Invoke(1).Invoke("b").Invoke(2) calls clo1 with "a", then each returned function
    /// with 1, "b" and 2 in turn, yielding the final string.
    /// </summary>
    [Serializable]
    internal sealed class FormatClosure1 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> clo1;

      [DebuggerNonUserCode]
      internal FormatClosure1(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string arg10)
      {
        var fclo = this.clo1.Invoke(arg10);
        return new DelayCalculation.FormatClosure2(fclo);
      }
    }

    [Serializable]
    internal sealed partial class OutputDataDate : FSharpFunc<ValueTuple<int, Primavera.XerParser.Output>, DateTime>
    {
      [DebuggerNonUserCode]
      internal OutputDataDate()
      {
      }

      /// <summary>
      /// The type has no fields, so one shared Instance serves every use.
      /// </summary>
      internal static readonly OutputDataDate Instance = new OutputDataDate();
    }

    [Serializable]
    internal sealed class VersionIndex : FSharpFunc<ValueTuple<int, Types.UnifiedCalendarVersion>, int>
    {
      [DebuggerNonUserCode]
      internal VersionIndex()
      {
      }

      /// <summary>
      /// Returns the int in the first tuple slot, so (3, version) maps to 3.
      /// </summary>
      public override int Invoke(ValueTuple<int, Types.UnifiedCalendarVersion> a) => a.Item1;

      internal static readonly VersionIndex Instance = new VersionIndex();
    }

    /// <summary>
    /// Two-argument function that keeps the earlier of two optional dates, with ValueNone acting as
    /// "no date yet". This makes it usable as a fold step starting from ValueNone.
    /// </summary>
    [Serializable]
    internal sealed class CombineDates : OptimizedClosures.FSharpFunc<FSharpValueOption<DateTime>, FSharpValueOption<DateTime>, FSharpValueOption<DateTime>>
    {
      [DebuggerNonUserCode]
      internal CombineDates()
      {
      }

      public override FSharpValueOption<DateTime> Invoke(FSharpValueOption<DateTime> accum, FSharpValueOption<DateTime> cf)
      {
        // Four cases. With both present, the earlier date wins. With one present, that one is
        // returned. With neither, the result is ValueNone.
        var pattern_input = new ValueTuple<FSharpValueOption<DateTime>, FSharpValueOption<DateTime>>(accum, cf);
        if (pattern_input.Item1.IsSome)
        {
          if (pattern_input.Item2.IsSome)
          {
            var c = pattern_input.Item2.Value;
            var dv_1 = pattern_input.Item1.Value;
            // Compare < 0 picks the accumulated date only when it is strictly earlier. On a tie c
            // is returned, which holds the same instant, so (Mar 5, Mar 2) gives Mar 2 and (Mar 2,
            // Mar 2) gives Mar 2.
            var dv_2 = (DateTime.Compare(dv_1, c) < 0) ? (dv_1) : (c);
            return FSharpValueOption<DateTime>.NewValueSome(dv_2);
          }
          else
            return accum;
        }
        else if (pattern_input.Item2.IsSome)
          return cf;
        else
          return FSharpValueOption<DateTime>.ValueNone;
      }

      internal static readonly CombineDates Instance = new CombineDates();
    }

    [Serializable]
    internal sealed partial class ProjectDataDate : FSharpFunc<Types.ProjectInfoSDA, FSharpValueOption<DateTime>>
    {
      [DebuggerNonUserCode]
      internal ProjectDataDate()
      {
      }

      /// <summary>
      /// Returns the project's known data date, which may be ValueNone; such values can be folded
      /// with CombineDates to find the earliest known date.
      /// </summary>
      public override FSharpValueOption<DateTime> Invoke(Types.ProjectInfoSDA info) => info.knownDataDate;
    }
  }
}
