using UnityEngine;

/// <summary>
/// Sits on the Player and keeps the trigger it last entered; the cart and the car door show their
/// buttons.
/// </summary>
public class playerConditioner : MonoBehaviour
{
    [HideInInspector]
    public Collider CollInfo;

    private void OnTriggerEnter(Collider col)
    {
        CollInfo = col;
        if (col.name == "CART")
        {
            GamePlay.instance.CartPickButton.SetActive(true);
        }
        else if (col.name == "CarDoorOpenObject")
        {
            GamePlay.instance.CarDoorButton.SetActive(true);
        }
    }
}
