// Stand-in for UnityEngine.Audio (AudioMixer, AudioMixerGroup, AudioMixerSnapshot): mixer assets that keep their parameter values; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        internal AudioMixer()
        {
        }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        // The mixer asset is a blank placeholder, so it holds a group for each name asked for:
        // the groups whose name contains subPath, else a new group of that name.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            List<AudioMixerGroup> found = groups.FindAll(g => g.name.Contains(subPath));
            if (found.Count == 0)
            {
                AudioMixerGroup group = new AudioMixerGroup();
                group.name = subPath;
                groups.Add(group);
                found.Add(group);
            }
            return found.ToArray();
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot()
        {
        }

        // Nothing is heard, so the transition has no effect.
        public void TransitionTo(float timeToReach)
        {
        }
    }
}
