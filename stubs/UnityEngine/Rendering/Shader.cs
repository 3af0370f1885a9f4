// Stand-in for UnityEngine.Shader: a named shader; Find always returns one with that name.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        internal Shader()
        {
        }

        /// <summary>A shader object with the given name (nothing is compiled, so every name is found).</summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }
}
