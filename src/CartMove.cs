/*
 * Drives the shopping cart from on-screen input and ends its run at two triggers. Move and Turn
 * store button values that Update applies to the Rigidbody each frame, while Update also aims
 * Arrow at an object tagged "food". A "stop" trigger disables this component and lets
 * ClickableObjects glide the camera, and ClickableObjects.ItemOnAfterEffect re-enables it later.
 * The object named "PayCheck" frames the checkout camera, shows the level's bill and opens the pay
 * panel two seconds later through PayBill.
 */
using UnityEngine;

public class CartMove : MonoBehaviour
{
    public static CartMove instance;

    public GameObject Arrow;
    [HideInInspector]
    public float moveValue;
    [HideInInspector]
    public float turnValue;
    public float speed = 100;
    public float turnSpeed = 20;
    [HideInInspector]
    public Collider PayCheck;

    Transform target;
    public Transform cartPlayerSwapn;
    Rigidbody rb;
    Vector3 EulerAngleVelocity;
    public bool lastPoint = true;

    void Start()
    {
        instance = this;
        rb = GetComponent<Rigidbody>();
        EulerAngleVelocity = new Vector3(0, 100, 0);

    }

    void Update()
    {
        cartPlayerSwapn = cartPlayerSwapn.gameObject.GetComponent<Transform>();
        // Turn rate is EulerAngleVelocity degrees per second about Y, scaled by turnValue:
        // turnValue 1 in a 0.02 s frame turns 100 * 0.02 = 2 degrees.
        Quaternion deltaRotation = Quaternion.Euler(EulerAngleVelocity * turnValue * Time.deltaTime);
        rb.MoveRotation(rb.rotation * deltaRotation);
        // Forward step is moveValue * speed units per second: moveValue 1, speed 100 and a 0.02 s
        // frame move 2 units, while moveValue 0 holds the cart still.
        rb.MovePosition(transform.position + transform.forward * moveValue * Time.deltaTime * speed);
        // When no object is tagged "food", target keeps the one found earlier.
        if (GameObject.FindGameObjectWithTag("food") != null)
        {
            target = GameObject.FindWithTag("food").transform;
        }
        Arrow.transform.LookAt(target);
    }

    public void Move(int i)
    {
        moveValue = i;
    }
    public void Turn(int i)  
    {
        turnValue = i; 
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "stop")
        {
            col.gameObject.SetActive(false);
            col.gameObject.GetComponent<MeshRenderer>().enabled= false;
            
            ClickableObjects.instance.camera_move_enabled = true;
            GamePlay.instance.CartControls.SetActive(false);
            // With the component disabled Update stops, so the cart neither moves nor turns until
            // an item pickup re-enables it.
            enabled = false;
            GamePlay.instance.CartLeaveButton.SetActive(false);
            GamePlay.instance.cart.GetChild(7).gameObject.SetActive(true);
            // fazoolcamera clears camera_move_enabled after one second, which bounds the camera
            // glide toward the next item.
            Invoke("fazoolcamera", 1);
            PayCheck = col;

        }
        if (col.gameObject.name == "PayCheck")
        {
            PayCheck = col;
            // Clearing lastPoint keeps GamePlay.Update from showing LastPoint again after
            // checkout.
            lastPoint = false;
            col.gameObject.SetActive(false);
            GamePlay.instance.LastPoint.SetActive(false);
            GamePlay.instance.payCashTip.SetActive(false);
            col.gameObject.GetComponent<BoxCollider>().enabled = false;
            GamePlay.instance.CartControls.SetActive(false);

            // Child 4 of the current level supplies the checkout camera pose.
            GamePlay.instance.CartCam.transform.position = GamePlay.instance.levels.GetChild(GamePlay.instance.lvl).GetChild(4).position;
            GamePlay.instance.CartCam.transform.rotation = GamePlay.instance.levels.GetChild(GamePlay.instance.lvl).GetChild(4).rotation;

            GamePlay.instance.CartLeaveButton.SetActive(false);

            GamePlay.instance.LvlEndPlayer.SetActive(true);
            // BillImages and ItemsPrice need an entry at index lvl for every level.
            GamePlay.instance.Bill.sprite = GamePlay.instance.BillImages[GamePlay.instance.lvl];
            GamePlay.instance.TotalPrice.text = GamePlay.instance.ItemsPrice[GamePlay.instance.lvl].ToString();
            GamePlay.instance.cart.GetChild(7).gameObject.SetActive(false);
            GamePlay.instance.cart.GetChild(4).gameObject.SetActive(false);
            GamePlay.instance.Casheir.GetComponent<Animator>().SetBool("typing", true);
            Invoke("PayBill", 2);
            enabled = false;
        }



    }
    void PayBill()
    {
        GamePlay.instance.PayBillPanel.SetActive(true);
        PayCheck.gameObject.GetComponent<BoxCollider>().enabled = true;
    }
    void fazoolcamera()
    {
        ClickableObjects.instance.camera_move_enabled = false;
    }

    /// <summary>
    /// Acts on the collider stored by whichever trigger was entered last.
    /// </summary>
    public void oFFPayCheck()
    {
        PayCheck.gameObject.SetActive(false);
    }
}
