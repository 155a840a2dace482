// Stand-in for CharacterShadow, an outside shadow-projector renderer script. Nothing is rendered:
// on starting it makes the child camera object "ChildCamProjector" that MainGUI2 looks up.
using UnityEngine;

public class CharacterShadow : MonoBehaviour
{
	public float castingDistance;
	public LayerMask targetLayerMask;
	public int textureSize;
	public float lightness;
	public Texture fadeoutTexture;

	void Start()
	{
		GameObject projector = new GameObject("ChildCamProjector");
		projector.transform.parent = transform;
		projector.AddComponent<Camera>();
	}
}
