using System.Threading;

namespace Da
{
    /// <summary>One piece of work that can be cancelled through its token.</summary>
    public sealed class CancellationSession
    {
        internal readonly CancellationTokenSource source = new CancellationTokenSource();

        public CancellationToken token => source.Token;
    }

    /// <summary>Stand-in for the window's keeper of the cancellation sessions (the window is not rebuilt).</summary>
    public sealed class CancellationSessionManager
    {
    }
}
