/*
 * Switches to the Intro state in Start and, once FSMoviePlayer reports no movie playing, loads the
 * 001_Platform scene.
 */
using UnityEngine;

public class Intro : MonoBehaviour 
{
	private enum IntroStateEnum
	{
		Init,
		Intro,
		Done
	}

	public Texture SplashScreen;
	
	private void Start () 
	{
		state = IntroStateEnum.Intro;
	}
	
	private IntroStateEnum state = IntroStateEnum.Init;
	
	private void Update () 
	{
		switch (state)
		{
		case IntroStateEnum.Init:	
			break;
		case IntroStateEnum.Intro:
			
			if (!FSMoviePlayer.IsPlaying)
			{
				// Requested each frame while nothing is playing, until the scene changes.
				Application.LoadLevel("001_Platform");
			}		
			
			break;
		}
	}
}
