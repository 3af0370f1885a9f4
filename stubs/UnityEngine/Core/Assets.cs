// Stand-in for ScriptableObject, TextAsset and AssetBundle: plain data objects; bundles only check that their file exists.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Instance of " + type + " couldn't be created.");
                return null;
            }
            return (ScriptableObject)Cloner.NewObject(type);
        }
    }

    public class TextAsset : Object
    {
        private byte[] data = new byte[0];

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }
    }

    public sealed class AssetBundle : Object
    {
        private AssetBundle()
        {
        }

        /// <summary>A bundle named after the file, or null when the file is missing.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            // Unity reads the archive; this stub only checks that the file exists, and the bundle
            // it returns holds no assets.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { name = Path.GetFileName(path) };
        }

        /// <summary>Completes in the next frame.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            EngineLoop.CompleteNextFrame(request, () => request.bundle = LoadFromFile(path));
            return request;
        }

        /// <summary>
        /// unloadAllLoadedObjects is ignored here; Unity also destroys the assets loaded from the
        /// bundle when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            isDestroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle bundle;

        public AssetBundle assetBundle
        {
            get { return bundle; }
        }
    }
}
