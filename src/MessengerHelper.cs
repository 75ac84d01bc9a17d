/*
 * Keeps its object across scene loads and clears Messenger whenever a level loads.
 */
using UnityEngine;
using DG.Tweening;

public sealed class MessengerHelper : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public void OnLevelWasLoaded()
	{
		Messenger.Cleanup();
	}
}
