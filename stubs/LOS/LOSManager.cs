// Stand-in for the LOS asset's LOSManager: the registry of line-of-sight and field-of-view sources.
using System.Collections.Generic;

namespace LOS
{
    public class LOSManager
    {
        static LOSManager instance;

        public static LOSManager Instance { get { if (instance == null) instance = new LOSManager(); return instance; } }

        readonly List<LOSSource> losSources = new List<LOSSource>();
        readonly List<LOSSource> fovSources = new List<LOSSource>();

        public List<LOSSource> LOSSources { get { return losSources; } }
        public List<LOSSource> FOVSources { get { return fovSources; } }

        public void AddLOSSource(LOSSource source) { if (!losSources.Contains(source)) losSources.Add(source); }
        public void RemoveLOSSource(LOSSource source) { losSources.Remove(source); }
        public void AddFOVSource(LOSSource source) { if (!fovSources.Contains(source)) fovSources.Add(source); }
        public void RemoveFOVSource(LOSSource source) { fovSources.Remove(source); }
    }
}
