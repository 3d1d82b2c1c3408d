/*
 * Polls the particle system every half second, and once neither it nor any child system is alive,
 * deactivates the game object or destroys it, depending on OnlyDeactivate.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	// If set to False it will be destroyed
	public bool OnlyDeactivate;

    private void Start()
    {
		StartCoroutine("CheckIfAlive");
	}
	
	IEnumerator CheckIfAlive ()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			
			if(!particleSystem.IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					gameObject.SetActive(false);
				}
				else
				{
					GameObject.Destroy (gameObject);
				}
					
				break;
			}
		}
	}
}
