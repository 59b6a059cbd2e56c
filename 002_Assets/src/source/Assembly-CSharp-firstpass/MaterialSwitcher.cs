using UnityEngine;

// Switches its renderer between its normal material and a second one (the glow of a slot).
public class MaterialSwitcher : MonoBehaviour
{
	public Material materialNormal;
	public Material materialSwitched;

	public void Switch(bool switched)
	{
		GetComponent<Renderer>().sharedMaterial = switched ? materialSwitched : materialNormal;
	}
}
