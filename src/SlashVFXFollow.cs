/*
 * Plays a slash effect in one of two modes. In instance mode, each Play clones the prefab as a
 * child of this transform, resets it to the parent's pose and destroys it after autoDisableAfter
 * seconds. In reuse mode, it turns the assigned object on, restarts it and schedules it to turn
 * off again. In both modes, particle systems and animators are rewound and any sorting settings
 * are applied to the renderers.
 */
using UnityEngine;

public class SlashVFXFollow : MonoBehaviour
{
    [Header("Assign")]
    [Tooltip("Либо child-объект в сцене, либо prefab эффекта.")]
    [SerializeField] private GameObject vfxObject;

    [Header("Mode")]
    [Tooltip("Если включено — будет инстансить prefab каждый удар. Если выключено — будет включать/выключать существующий объект.")]
    [SerializeField] private bool instantiateEachPlay;

    [Header("Visibility")]
    [SerializeField] private string sortingLayerName = "";
    [SerializeField] private int orderInLayer = 0;

    [Header("Timing")]
    [SerializeField] private float autoDisableAfter = 0.35f;

    private GameObject runtimeVfx;

    private void Awake()
    {
        // Если режим "существующий объект", запоминаем его и выключаем
        if (!instantiateEachPlay)
        {
            // In reuse mode the object starts hidden, and sorting is applied once here rather than
            // on every Play.
            runtimeVfx = vfxObject;
            if (runtimeVfx == null)
            {
                Debug.LogError("[SlashVFXFollow] vfxObject не назначен!", this);
                return;
            }
            ApplySorting(runtimeVfx);
            runtimeVfx.SetActive(false);
        }
    }

    public void Play()
    {
        if (vfxObject == null)
        {
            Debug.LogError("[SlashVFXFollow] vfxObject не назначен! Эффект не может проиграться.", this);
            return;
        }

        if (instantiateEachPlay)
        {
            // ВАЖНО: делаем ребёнком tracker, чтобы копия повернулась вместе с ним
            var clone = Instantiate(vfxObject, transform);
            clone.transform.localPosition = Vector3.zero;
            clone.transform.localRotation = Quaternion.identity;
            clone.transform.localScale = Vector3.one;

            ApplySorting(clone);
            Restart(clone);

            // With the default of 0.35, each clone lives 0.35 s, so rapid hits can leave several
            // clones overlapping.
            Destroy(clone, autoDisableAfter);
        }
        else
        {
            if (runtimeVfx == null)
                runtimeVfx = vfxObject;

            if (runtimeVfx == null)
            {
                Debug.LogError("[SlashVFXFollow] runtimeVfx отсутствует.", this);
                return;
            }

            runtimeVfx.SetActive(true);
            Restart(runtimeVfx);

            // Cancelling the pending disable first means that a hit landing 0.2 s after the
            // previous one keeps the effect on for a full 0.35 s from the new hit.
            CancelInvoke(nameof(DisableRuntime));
            Invoke(nameof(DisableRuntime), autoDisableAfter);
        }
    }

    private void DisableRuntime()
    {
        if (runtimeVfx != null)
            runtimeVfx.SetActive(false);
    }

    private void Restart(GameObject go)
    {
        // Particles
        var systems = go.GetComponentsInChildren<ParticleSystem>(true);
        foreach (var ps in systems)
        {
            // StopEmittingAndClear removes leftover particles, so each play starts empty.
            ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            ps.Play(true);
        }

        // Animators
        var animators = go.GetComponentsInChildren<Animator>(true);
        foreach (var a in animators)
        {
            // Rebind and a zero-time Update reset the animator state before layer 0 replays from
            // time 0.
            a.Rebind();
            a.Update(0f);
            a.Play(0, 0, 0f);
        }
    }

    private void ApplySorting(GameObject go)
    {
        // Returns when no layer name is set and the order is 0, leaving the renderers as authored.
        if (string.IsNullOrEmpty(sortingLayerName) && orderInLayer == 0)
            return;

        var renderers = go.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            if (!string.IsNullOrEmpty(sortingLayerName))
                renderers[i].sortingLayerName = sortingLayerName;

            renderers[i].sortingOrder = orderInLayer;
        }
    }
}
