/// <summary>
/// Four plain floats: stiffness and dampening for front and rear.
/// </summary>
public class TuningValues {
	public float frontStiffness;
	public float frontDampening;
	public float rearStiffness;
	public float rearDampening;
}
