// Stand-in for the Unity engine's animator, audio, particles, renderers and camera, written from
// the game's calls. What a player would hear is printed as a line.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimatorControllerParameter
    {
        public string name;
    }

    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public sealed class Animator : Behaviour
    {
        // What a controller asset would hold: its parameters, and states that a trigger enters.
        private sealed class State
        {
            public string trigger;
            public float length;
            public StateMachineBehaviour[] behaviours;
            public string[] events;
        }

        private readonly List<string> parameterNames = new List<string>();
        private readonly List<State> states = new List<State>();
        private Dictionary<string, object> values = new Dictionary<string, object>();
        private State current;
        private float stateTime;

        public void AddParameters(params string[] names) => parameterNames.AddRange(names);

        // The state's behaviours get OnStateEnter and its animation events are sent to this
        // object when the trigger fires; OnStateExit follows after length seconds.
        public void AddState(string trigger, float length, StateMachineBehaviour[] behaviours, params string[] events)
        {
            states.Add(new State { trigger = trigger, length = length, behaviours = behaviours, events = events });
        }

        public AnimatorControllerParameter[] parameters => parameterNames.Select(n => new AnimatorControllerParameter { name = n }).ToArray();

        public void SetTrigger(string name) => Set(name, true);
        public void SetBool(string name, bool value) => Set(name, value);
        public void SetFloat(string name, float value) => Set(name, value);
        public bool GetBool(string name) => values.TryGetValue(name, out object v) && v is bool b && b;

        private void Set(string name, object value)
        {
            if (parameterNames.Contains(name)) values[name] = value;
            else Debug.LogWarning($"Parameter '{name}' does not exist.");
        }

        public void Rebind()
        {
            values = new Dictionary<string, object>();
            current = null;
        }

        public void Play(int stateNameHash, int layer, float normalizedTime) => stateTime = normalizedTime * (current?.length ?? 0f);

        public void Update(float deltaTime)
        {
            State next = states.FirstOrDefault(s => GetBool(s.trigger));
            if (next != null)
            {
                values.Remove(next.trigger);
                Exit();
                current = next;
                stateTime = 0f;
                foreach (StateMachineBehaviour b in next.behaviours) b.OnStateEnter(this, default, 0);
                foreach (string e in next.events) gameObject.SendMessage(e);
            }
            else if (current != null && (stateTime += deltaTime) >= current.length)
            {
                Exit();
            }
        }

        private void Update() => Update(Time.deltaTime);

        private void Exit()
        {
            State s = current;
            current = null;
            if (s != null)
                foreach (StateMachineBehaviour b in s.behaviours) b.OnStateExit(this, default, 0);
        }
    }

    public sealed class AudioClip : Object
    {
        // A blank placeholder: the host names it, no samples are held.
        public AudioClip(string name) { this.name = name; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake;
        public float volume = 1f;
        public float spatialBlend;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            if (isPlaying) Engine.Print($"[sound] {name}: play {clip.name}{(loop ? " (loop)" : "")}");
        }

        public void Stop()
        {
            if (isPlaying) Engine.Print($"[sound] {name}: stop {clip.name}");
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale) => Engine.Print($"[sound] {name}: one shot {clip.name}");
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren)
        {
            isPlaying = true;
            Engine.Print($"[vfx] {name}: particles play");
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isPlaying = false;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public sealed class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }
}
