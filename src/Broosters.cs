/*
 * An empty component whose constructor, Start and Update do nothing.
 */
using UnityEngine;

public class Broosters : MonoBehaviour 
{
	public Broosters()
	{
	}

	void Start()
	{
	}

	void Update()
	{
	}

}
