// Stand-in for the engine's post-processing package: a volume with a profile of effect settings,
// each with its override state and its enabled parameter.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class BoolParameter
    {
        public bool value;
    }

    public class PostProcessEffectSettings
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { value = true };
    }

    public class Grain : PostProcessEffectSettings
    {
    }

    public class MotionBlur : PostProcessEffectSettings
    {
    }

    public class LensDistortion : PostProcessEffectSettings
    {
    }

    public class ChromaticAberration : PostProcessEffectSettings
    {
    }

    public class Vignette : PostProcessEffectSettings
    {
    }

    public class PostProcessProfile
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings setting in settings)
            {
                if (setting is T found)
                {
                    outSetting = found;
                    return true;
                }
            }
            outSetting = null;
            return false;
        }
    }

    public class PostProcessVolume
    {
        public PostProcessProfile profile;
    }
}
