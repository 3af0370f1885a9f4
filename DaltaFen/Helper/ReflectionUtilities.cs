using System;
using System.Reflection;

namespace DaltaFen.Helper
{
    public static class ReflectionUtilities
    {
        /// <summary>
        /// The assembly that holds the scripts of the given kind. The library is compiled with the
        /// game's own scripts, so Main is the assembly that holds this class. The other kinds are
        /// looked up among the loaded assemblies by Unity's names, and are null when not loaded.
        /// </summary>
        public static Assembly GetUnityAssembly(UnityAssemblies assembly)
        {
            if (assembly == UnityAssemblies.Main)
                return typeof(ReflectionUtilities).Assembly;

            string name;
            switch (assembly)
            {
                case UnityAssemblies.FirstPass:
                    name = "Assembly-CSharp-firstpass";
                    break;
                case UnityAssemblies.EditorFirstPass:
                    name = "Assembly-CSharp-Editor-firstpass";
                    break;
                default:
                    name = "Assembly-CSharp-Editor";
                    break;
            }

            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (loaded.GetName().Name == name)
                    return loaded;
            }

            return null;
        }
    }
}
