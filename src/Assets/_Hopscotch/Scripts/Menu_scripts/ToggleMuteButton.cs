/*
 * Drives a mute button for either music or sound effects, chosen by isMusicControl. ToggleMute
 * flips the matching UserDetails flag, has MusicManager apply it and swaps the sprite. Every
 * frame, Update also refreshes the sprite and pauses or resumes the music source from the music
 * flag. When HideRenderers is set, it shows the listed renderers and colliders only while the game
 * is paused.
 */
using UnityEngine;
using UnityEngine.UI;
public class ToggleMuteButton : MonoBehaviour {


	public bool isMusicControl;
	public string unMutedSprite;
	public string mutedSprite;
	public tk2dSprite buttonSprite;
	public AudioSource MusicSource;
	public MenuManager Manager;
	public bool HideRenderers;
	public Renderer[] Renderers = new Renderer[0];
    public Collider[] Colliders = new Collider[0];


    void Start()
    {
		UpdateMuteGraphic ();
	}
	void Update()
	{
		UpdateMuteGraphic ();

        // The source is looked up by name every frame, so an object named MusicManager with an
        // AudioSource must exist while this button is active.
        MusicSource = GameObject.Find("MusicManager").GetComponent<AudioSource>();
        if (!UserDetails.MusicOn)
        {

            MusicSource.Pause();
        }
        else
        {
            MusicSource.UnPause();
          
        }

        if (HideRenderers)
        {

            if (Manager.GamePaused)
            {
               foreach(Renderer R in Renderers)
                {
                    R.enabled = true;
                }
                foreach (Collider C in Colliders)
                {
                    C.enabled = true;
                }
            }
            else
            {
                foreach (Renderer R in Renderers)
                {
                    R.enabled = false;
                }
                foreach (Collider C in Colliders)
                {
                    C.enabled = false;
                }
            }

       }
    }

	
	public void ToggleMute()
	{
        MusicManager.Instance.GetSFXSources();
		if(isMusicControl){
			UserDetails.MusicOn = !UserDetails.MusicOn;
		}else{
			UserDetails.AudioOn = !UserDetails.AudioOn;

		}

        MusicManager.Instance.UpdateAudioSettings();
        UpdateMuteGraphic();
	}

	void UpdateMuteGraphic()
	{
		if (!isMusicControl) {
			if (UserDetails.AudioOn) {
				buttonSprite.SetSprite (unMutedSprite);
			} else {
				buttonSprite.SetSprite (mutedSprite);

			}

		} else {

			if (UserDetails.MusicOn) {
				buttonSprite.SetSprite (unMutedSprite);
			} else {
				buttonSprite.SetSprite (mutedSprite);

			}


		}
	}
}
