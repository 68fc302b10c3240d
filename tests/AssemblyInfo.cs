// The engine stand-in is static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>xunit's Assert, named inside Tests so that it wins over the game's global Assert.</summary>
    internal class Assert : Xunit.Assert
    {
    }
}
