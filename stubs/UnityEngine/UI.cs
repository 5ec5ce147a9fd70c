// Stand-in for Unity's rendering, UI and scene services, kept as plain data that the host can print:
// there is no renderer here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out var v) ? v : 0;
    }

    public class SkinnedMeshRenderer : Component
    {
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        public void SetBlendShapeWeight(int index, float value) => weights[index] = value;
        public float GetBlendShapeWeight(int index) => weights.TryGetValue(index, out var v) ? v : 0;
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;
        MinMaxCurve speed = 5;

        public EmissionModule emission => new EmissionModule { system = this };
        public MainModule main => new MainModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxCurve startSpeed { get => system.speed; set => system.speed = value; }
        }

        public struct MinMaxCurve
        {
            public float constantMax;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constantMax = constant };
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A click does nothing unless the CanvasGroup above the button is interactable.</summary>
        public void Click()
        {
            // Only the nearest CanvasGroup counts. In Unity any non-interactable group above
            // blocks the button, unless a nearer group ignores parent groups.
            var group = GetComponentInParent<CanvasGroup>();
            if (gameObject.activeInHierarchy && (group == null || group.interactable)) onClick.Invoke();
        }

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void Invoke() => listeners.ForEach(call => call());
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        public GameObject currentSelectedGameObject { get; private set; }

        void Awake() => current = this;
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>The host's scene builder, run again on each load.</summary>
        public static Action<int> builder;
        static int active;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        /// <summary>At the end of the frame every object is destroyed and the builder runs again.</summary>
        public static void LoadSceneAsync(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;

        internal static void Load(int index)
        {
            active = index;
            builder?.Invoke(index);
        }
    }
}
