/*
 * Runs the startup splash. It hides the cursor and waits splashTime seconds; a key press after the
 * first second cuts the wait short. It then plays the logo movie alongside this object's
 * AudioSource and loads MainMenu once the movie stops.
 */
using UnityEngine;

public class Splash : MonoBehaviour 
{
	private enum IntroStateEnum
	{
	  Init,
	  Splash,
	  Logo,
	  Done
	};

 	private float splashTime = 3.0f;

    private float timer = 0;
    protected AudioSource MySource;

	private IntroStateEnum state;

	private void Awake ()
	{
	    //Hide cursor
	    Screen.showCursor=false;
        SoundManager.DisableSoundPlaying( 0.2f );
	}

	private void Start () 
	{
        // Start jumps straight to Splash, and the Init and Done states do nothing.
        state = IntroStateEnum.Splash;
        MySource = GetComponent<AudioSource>();
	}
	
	private void Update () 
	{
	    switch(state)
	    {
	        case IntroStateEnum.Init:

	            break;
	        case IntroStateEnum.Splash:
               
	            if(Input.anyKey && timer > 1.0f)
	            {
	                // Setting timer to splashTime means the increment that follows pushes it past
	                // the threshold in this same frame.
	                timer = splashTime; 
	            }
	        
	            timer += Time.deltaTime;
	        
	            if(timer > splashTime)
	            {
	                //Play the intro
		            Debug.Log("Playing intro");
                    FSMoviePlayer.PlayVideo("tortadex_logo", null, true);
	                FSMoviePlayer.ShowSkipText = false;
	                MySource.Play();
	                FSMoviePlayer.BlackBackground = true;
	                state = IntroStateEnum.Logo;
	            }
	            break;
	        
	        
	        
	        case IntroStateEnum.Logo:
	            // Polled every frame; once the movie stops, the audio is stopped and the menu
	            // scene is loaded.
	            if(!FSMoviePlayer.IsPlaying)
	            {
                    MySource.Stop();
                    Application.LoadLevel("MainMenu");
                }
	            break;
	        
	        case IntroStateEnum.Done:

	            break;
	    }
	}
}
