/*
 * Runs the start screen's intro. The first visit plays the camera fly-in with the UI animation
 * paused; later visits jump the camera and ball animations to their ends and start the UI at once.
 * Update watches the camera animation to fire the puff effect and release the UI animation. It
 * enables the page's buttons once the UI animation is half done. OnStartPageEnded rewinds the UI
 * and hides the start-page objects.
 */
using UnityEngine;

public class StartPageController : MonoBehaviour {
	
	protected Animation camAnim;
	protected Animation uiAnim;
	
	protected bool uiAnimating;
	
	protected bool animating;
	
	public GameObject fakeBall;
	
	public ParticleSystem puffEffect;
	
	public GameObject logoAnim;
	
	public GameObject player1;
	public GameObject player2;
	
	protected bool puffEffectDone;
	
	protected StartPage uiStartPage;
	
	void Awake()
	{
		// Expects the camera's Animation to be on this same object.
		camAnim = GetComponent<Animation>();
	
		animating=false;
		puffEffectDone=false;
		
	}
	
	void OnStartPageStarted( bool firstTime )
	{
		fakeBall.SetActive(true);
		logoAnim.SetActive(true);
		player1.SetActive(true);
		player2.SetActive(true);
		
		Animation ballAnim = fakeBall.GetComponent<Animation>();
		
		FKSoundsManager sound = Manager<FKSoundsManager>.Get();
		
		uiAnim = Manager<UIManager2>.Get().ActivePage.gameObject.animation;
		uiAnim.Play("StartpageAnimation");
		uiAnim["StartpageAnimation"].normalizedTime=0;
		// Sample applies frame 0 at once, so the UI shows its first pose before the next update.
		uiAnim.Sample();
		uiAnimating=true;
		
		uiStartPage = Manager<UIManager2>.Get().ActivePage.gameObject.GetComponent<StartPage>();

		
		if( firstTime )
		{
			camAnim.Play("camera_anim_start_page");
			
			animating=true;
			puffEffectDone=false;
			
			ballAnim.Stop();
			ballAnim.Play("Take 001");
	        // The ball animation waits at its start with speed 0 until OnStartPageKick sets the
	        // speed to 1.
	        ballAnim["Take 001"].speed=0;
			
			sound.SendMessage("PlayStartPageMusic");
			
			// The UI animation stays paused until Update sees that the camera animation has
			// finished.
			uiAnim["StartpageAnimation"].speed=0;
		}
		else
		{
			animating=false;
			
			camAnim.Play("camera_anim_start_page");
			// Later visits skip the fly-in by jumping to the last frame.
			camAnim["camera_anim_start_page"].normalizedTime=1;
			
			ballAnim.Stop();
			ballAnim.Play("Take 001");
	        ballAnim["Take 001"].speed=0;
			ballAnim["Take 001"].normalizedTime=1;
			
			sound.SendMessage("PlayOffgameMusic");
			
			uiAnim["StartpageAnimation"].speed=1;
		}
	}
	
	public void OnStartPageEnded()
	{
		uiAnim.Play("StartpageAnimation");
		uiAnim["StartpageAnimation"].normalizedTime=0;
		uiAnim["StartpageAnimation"].speed=0;
		uiAnim.Sample();

		
		fakeBall.SetActive(false);
		logoAnim.SetActive(false);
		player1.SetActive(false);
		player2.SetActive(false);
		
		camAnim.Stop();
	}
	
	// Update is called once per frame
	void Update () {
		
		if (animating) {
			
			// The puff fires once, when the camera animation is seven-eighths of the way through.
			if( !puffEffectDone && camAnim["camera_anim_start_page"].normalizedTime > 0.875f ) {
				puffEffect.Play();
				puffEffectDone = true;
			}
			
			if( camAnim["camera_anim_start_page"].normalizedTime >= 1 ) {
				uiAnim["StartpageAnimation"].speed=1;
				animating = false;
			}
		}
		
		// The buttons only become clickable when the UI animation is halfway through.
		if( uiAnimating && uiAnim["StartpageAnimation"].normalizedTime>=0.5f )
		{
			uiAnimating=false;
			
			uiStartPage.EnableButtonsColliders();
		}
		
		
	}
	
	void OnStartPageKick()
	{
		Animation ballAnim = fakeBall.GetComponent<Animation>();
		ballAnim["Take 001"].speed=1;
	}
	
}
