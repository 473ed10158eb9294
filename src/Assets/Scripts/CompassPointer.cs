//Script for the compass dot, which points to target

using System.Collections;
using UnityEngine;

public class CompassPointer : MonoBehaviour
{
    public Transform target;
    public Transform player;
    public Transform camRoot;
    private Vector3 allowedPos;
    public float radius = 1;
    public float clearDistance = 2;
    public SpriteRenderer sr;
    UIindicator uii;
    bool uiiSet;
    public float aValue;
    public float uiiDistance;
    UIIndicatorCop uiCop;
    public Transform uiPointer;
    Transform uiRoot;
    Transform uiPointerInstance;

    /// <summary>
    /// Runs when the dot is taken from the pool. It finds scene objects by tag, spawns a UI-side
    /// pointer under the UI camera root, starts it hidden, and registers its renderer with
    /// UIIndicatorCop alongside the other indicators.
    /// </summary>
    private void OnSpawned() //pooled
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        uiCop = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<UIIndicatorCop>();
        uiRoot = GameObject.FindGameObjectWithTag("UICameraRoot").transform;
        camRoot = GameObject.FindGameObjectWithTag("CameraRoot").transform;
        uiPointerInstance = PoolBoss.SpawnInPool(uiPointer, uiRoot.position, Quaternion.identity);
        uiPointerInstance.parent = uiRoot;
        sr = uiPointerInstance.GetComponent<SpriteRenderer>();
        sr.enabled = false;
        uiCop.AddIndicator(sr);
        StartCoroutine(HidePositionChange());
    }

    /// <summary>
    /// Undoes OnSpawned: it unregisters the renderer, then returns the UI pointer to its pool.
    /// </summary>
    private void OnDespawned() //pooled
    {
        uiCop.RemoveIndicator(sr);
        PoolBoss.Despawn(uiPointerInstance);
    }

    void Update()
    {
        allowedPos = target.position - camRoot.position;
        // Holds the dot on a circle of the given radius around the camera root. A target 5 units
        // away with radius 1 is drawn 1 unit away in the same direction.
        allowedPos = Vector3.ClampMagnitude(allowedPos, radius);
        transform.position = camRoot.position + allowedPos;
        transform.position = transform.position;
        Vector3 dir = (target.position - camRoot.position).normalized;
        // Atan2 measures the angle from the +x axis, and subtracting 90 aims the sprite's up
        // direction at the target. A target straight up gives 90 - 90 = 0.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
        transform.localEulerAngles = new Vector3(0, 0, angle);
        // The UI copy takes the dot's local position and rotation, not its world values.
        uiPointerInstance.localPosition = transform.localPosition;
        uiPointerInstance.localRotation = transform.localRotation;

        //alpha manager for proximity
        if (uiiSet)
        {
            if (uii.checkingDistance && sr.enabled)
            {
                // Fades the pointer as the target nears. A distance at or below clearDistance
                // gives alpha 0, and one unit or more beyond it gives full alpha; with
                // clearDistance 2, a distance of 2.5 gives 0.5.
                aValue = Mathf.Clamp((uii.computedDistance - clearDistance), 0, 1);
                uiiDistance = uii.computedDistance;
                sr.material.color = new Color(1, 1, 1, aValue);
            }
        }
    }

    /// <summary>
    /// Only when indicators are shown does it wait 0.1 s and then enable the sprite. Otherwise the
    /// sprite stays disabled and uiiSet stays false, so Update skips the fade.
    /// </summary>
    IEnumerator HidePositionChange()
    {
        if (uiCop.bShowIndicators == true)
        {
            yield return new WaitForSeconds(0.1f);
            sr.enabled = true;
            sr.material.color = Color.white;
            uii = target.GetComponent<UIindicator>();
            uiiSet = true;
        }
    }       
}
