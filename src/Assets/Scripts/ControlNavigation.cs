// Gamepad focus map of one Daikon Forge control: which control the input adapter focuses on left/right/up/down (and the fallbacks it tries, State2..State4, when that one can't take focus).
using UnityEngine;

public class ControlNavigation : MonoBehaviour
{
	public dfControl SelectOnLeft;
	public dfControl SelectOnLeftState2;
	public dfControl SelectOnLeftState3;
	public dfControl SelectOnRight;
	public dfControl SelectOnRightState2;
	public dfControl SelectOnRightState3;
	public dfControl SelectOnRightState4;
	public dfControl SelectOnUp;
	public dfControl SelectOnUpState2;
	public dfControl SelectOnUpState3;
	public dfControl SelectOnDown;
	public dfControl SelectOnDownState2;
	public dfControl SelectOnDownState3;
	public bool useOnClick;		// press with OnClick instead of OnMouseDown
	public bool ignoreNull;		// an empty direction is expected here, not an error
	public bool isMultiBtn;		// one of the shared back/continue buttons: MultiMenuButton picks the neighbour by menu
	public bool isCont;			// that shared button is the continue one (otherwise the back one)
}
