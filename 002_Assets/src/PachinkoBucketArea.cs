/*
 * Tags a bucket's landing area with the name PachinkoBonusView passes to the machine, and links it
 * to the PachinkoBucket whose display and effects that landing drives.
 */
using UnityEngine;

public class PachinkoBucketArea : MonoBehaviour
{
    public string BucketName;
    public PachinkoBucket Bucket;

	void Start ()
    {
	}
	
	void Update ()
    {
	}
}
