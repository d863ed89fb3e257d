// Stand-in for the Unity modules and packages that the scripts import, not the packages: only the members called here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public class UnityEvent {
        UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.Audio {
    public class AudioMixer : Object {
        public readonly Dictionary<string, float> exposed = new();

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object {
        public AudioMixer audioMixer;
    }
}

namespace UnityEngine.SceneManagement {
    public record struct Scene(string name, int buildIndex);

    public static class SceneManager {
        public static string[] scenes = { };
        static int active, pending = -1;
        public static event Action<Scene> sceneLoaded;

        public static Scene GetActiveScene() => new(scenes[active], active);
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static void LoadScene(string sceneName) {
            var index = Array.IndexOf(scenes, sceneName);
            if (index >= 0) LoadScene(index);
            else Debug.LogError($"Scene '{sceneName}' is not in the build");
        }

        internal static void Step() {
            if (pending < 0) return;
            (active, pending) = (pending, -1);
            Engine.Clear();
            sceneLoaded?.Invoke(GetActiveScene());
        }
    }
}

namespace UnityEngine.InputSystem {
    public class InputAction {
        public struct CallbackContext {
            public bool started, performed, canceled;
            public object value;

            /// <summary>
            /// A value of another type gives default here, whereas the Input System's ReadValue
            /// throws when the type does not match.
            /// </summary>
            public T ReadValue<T>() => value is T v ? v : default;
        }
    }

    public class PlayerInput : Behaviour {
        public readonly Dictionary<string, Action<InputAction.CallbackContext>> actionEvents = new();

        public void Send(string action, InputAction.CallbackContext context) {
            if (enabled && actionEvents.TryGetValue(action, out var handler)) handler(context);
        }
    }
}

namespace UnityEngine.Serialization {
    public class FormerlySerializedAsAttribute : Attribute { }
}

namespace TMPro {
    public class TMP_Text : UnityEngine.Behaviour {
        public string text = "";
    }
}

namespace UnityEngine.Splines {
    public class SplineContainer : Component {
        public Vector3[] knots = { };

        float Run(int i) => (knots[i] - knots[i - 1]).magnitude;

        /// <summary>
        /// Treats the knots as a straight polyline, with t as a share of its length; Unity Splines
        /// evaluates curved segments between knots.
        /// </summary>
        public Vector3 EvaluatePosition(float t) {
            var left = Math.Clamp(t, 0, 1) * Enumerable.Range(1, knots.Length - 1).Sum(Run);
            var i = 1;
            for (; i < knots.Length - 1 && left > Run(i); i++) left -= Run(i);
            return transform.position + transform.rotation * Vector3.Lerp(knots[i - 1], knots[i], left / Run(i));
        }
    }
}

namespace Cinemachine {
    public class RangeSliderAttribute : Attribute {
        public RangeSliderAttribute(float min, float max) { }
    }
}
