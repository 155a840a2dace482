using UnityEngine;

public class Spark_Controller : MonoBehaviour {
    // The spark prefab to use
    public Transform sparkPrefab;
    
    public Transform dirtPrefab;

    // Spawn a spark or dirt on contact
    void OnCollisionStay(Collision collision) {
        float speed = collision.relativeVelocity.magnitude;
        
        // This fires every physics step while a fast contact lasts, so it spawns repeatedly;
        // Sparks removes each one after a second.
        if (speed > 0.65f)
        {
        	if (collision.transform.tag == "rock")
        	{
        		// Get the contact point
		        var contact = collision.contacts[0];
		        // Get rotation aligned with this normal
		        var rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
		        // Get the point of contact
		        var pos = contact.point;
		        // Instantiate the spark
		        Instantiate(sparkPrefab, pos, rot);
        	}
        	else if (collision.transform.tag == "dirt")
        	{
        		// Get the contact point
		        var contact = collision.contacts[0];
		        // Get rotation aligned with this normal
		        var rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
		        // Get the point of contact
		        var pos = contact.point;
		        // Instantiate the dirt
		        Instantiate(dirtPrefab, pos, rot);
        	}
        }
    }
}
