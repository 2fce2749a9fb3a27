using UnityEngine;

public class PlayerAttackVFX : MonoBehaviour
{
    [SerializeField] private GameObject slashVfxPrefab;   // сам эффект слэша
    [SerializeField] private Transform slashPoint;        // точка перед кистью
    [SerializeField] private Transform gfxRoot;           // Graphics/sprite root для флипа

    // ЭТА функция будет вызвана из Animation Event
    public void SpawnSlashVFX()
    {
        if (slashVfxPrefab == null || slashPoint == null) return;

        // Spawned unparented, so the slash stays where it appeared while the player moves on.
        GameObject vfx = Instantiate(slashVfxPrefab, slashPoint.position, Quaternion.identity);

        // флип по направлению спрайта
        if (gfxRoot != null)
        {
            Vector3 s = vfx.transform.localScale;
            // Copies only the sign of the graphics' world x-scale and keeps the prefab's own size;
            // a graphics root at -1 gives a mirrored slash.
            s.x = Mathf.Sign(gfxRoot.lossyScale.x) * Mathf.Abs(s.x);
            vfx.transform.localScale = s;
        }

        Destroy(vfx, 1f); // подчисть по аниме
    }
}
