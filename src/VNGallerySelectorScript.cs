/*
 * A selector button that sends its batch number through the shared static clickAction.
 */
using UnityEngine;
using ObriTro;

public class VNGallerySelectorScript : MonoBehaviour {

    [SerializeField]
    public int batchNo;

    public static BELRENEXAction clickAction;
    public void OnSelectorClicked()
    {
        clickAction(new object[] { batchNo });
    }
}
