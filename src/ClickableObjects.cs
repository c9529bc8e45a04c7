/*
 * Handles tap-to-pick of shop items and the camera moves around it. A tap that hits a collider on
 * layermask counts the item through GamePlay.ItemsPickUp and shows its copy under cart child 5.
 * OffObjectONClick then hides the tapped object after 0.1 s, and ItemOnAfterEffect after 2 s swaps
 * in the copy under cart child 6 and returns cart control. Both callbacks read the stored hit.
 * While camera_move_enabled is set the camera eases toward the next item's viewpoint, and
 * Camera_Back eases it home.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickableObjects : MonoBehaviour {

    public static ClickableObjects instance;

    public float rayLength;
    public LayerMask layermask;
    [HideInInspector]
    public RaycastHit hit;
    [HideInInspector]
    public string hitObjName;
    public int speed = 2;
    public bool camera_move_enabled;
    public bool Camera_Back;
    public Transform CameraIntialpostion;
    void Start()
    {
        
        instance = this;
    }
    void Update()
    {
    
        // Taps that land on a UI element are ignored, so pressing a button does not also pick an
        // item.
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // A missed tap must not clear hit, which the delayed callbacks below still read.
            RaycastHit tapHit;
            if (Physics.Raycast(ray, out tapHit, rayLength, layermask)) 
            {
                hit = tapHit;
                camera_move_enabled = false;
                Camera_Back = true;
                GamePlay.instance.ItemsPickUp();
                GamePlay.instance.cart.GetChild(7).gameObject.SetActive(false);
                hitObjName = hit.collider.name;
                // Cart child 5 needs a child named exactly like the tapped collider.
                GamePlay.instance.cart.GetChild(5).Find(hitObjName).gameObject.SetActive(true);
                Invoke("ItemOnAfterEffect",2);
                GamePlay.instance.GrabThingsSfx();
                hit.collider.gameObject.GetComponent<MapMarker>().isActive = false;
                Invoke("OffObjectONClick", 0.1f);
            }
        }

        // HaveItems selects the viewpoint: after two pickups it is the third child of level child
        // 2, and the count check stops the index from going past the last viewpoint.
        if (camera_move_enabled && GamePlay.instance.HaveItems < GamePlay.instance.Number_Of_Items_in_Level[GamePlay.instance.lvl])
        {
            // Each frame covers speed * deltaTime of the remaining gap, for example 2 * 0.02 = 4
            // percent, so the camera slows as it nears the target.
            transform.position = Vector3.Lerp(transform.position, GamePlay.instance.levels.GetChild(GamePlay.instance.lvl).GetChild(2).GetChild(GamePlay.instance.HaveItems).position, speed * Time.deltaTime);
            transform.rotation = Quaternion.Lerp(transform.rotation, GamePlay.instance.levels.GetChild(GamePlay.instance.lvl).GetChild(2).GetChild(GamePlay.instance.HaveItems).rotation, speed * Time.deltaTime);
        }
        if (Camera_Back)
        {
            transform.position = Vector3.Lerp(transform.position, CameraIntialpostion.position, speed * Time.deltaTime);
            transform.rotation = Quaternion.Lerp(transform.rotation, CameraIntialpostion.rotation, speed * Time.deltaTime);

            // A new call is queued on every frame of the return, and the earliest one ends it
            // about three seconds after the return began.
            Invoke("CamCheckFalse", 3);

        }
    }
    public void CamCheckFalse() 
    {
        Camera_Back = false;
    }
    public void ItemOnAfterEffect()
    {
        GamePlay.instance.CartControls.SetActive(true);
        GamePlay.instance.CartLeaveButton.SetActive(true);

        GamePlay.instance.cart.GetChild(6).Find(hit.collider.name).gameObject.SetActive(true);
        
        GamePlay.instance.cart.GetChild(5).Find(hitObjName).gameObject.SetActive(false);

        CartMove.instance.enabled = true;
        // Zeroing moveValue keeps the re-enabled cart from rolling on with input held before the
        // pickup.
        CartMove.instance.moveValue = 0;
        
    }
    public void OffObjectONClick()
    {
        hit.collider.gameObject.SetActive(false);

    }
}
