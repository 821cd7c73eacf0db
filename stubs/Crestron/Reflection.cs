// Stand-in for the Crestron SDK (namespace Crestron.SimplSharp.Reflection): only the member this project calls.
using System.Runtime.CompilerServices;

namespace Crestron.SimplSharp.Reflection
{
    public static class Assembly
    {
        /// <summary>The assembly of the code that calls this (the project's, not this stand-in's), so its version and embedded resources are found.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Reflection.Assembly GetExecutingAssembly()
        {
            return System.Reflection.Assembly.GetCallingAssembly();
        }
    }
}
