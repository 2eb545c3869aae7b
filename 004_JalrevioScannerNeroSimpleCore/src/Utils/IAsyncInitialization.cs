using System.Threading.Tasks;

namespace Jalrevio.Scanner.NeroSimple.Core.Utils
{
    /// <summary>
    /// Interface for classes consuming DI that need async initialization.
    /// </summary>
    public interface IAsyncInitialization
    {
        /// <summary>
        /// Provides a task representing the initialization of this object; (asynchronous constructor).
        /// </summary>
        Task Initialization { get; }
    }
}
