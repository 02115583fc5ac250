/*
 * Plays the startup logos and then loads the login scene. Start initializes LoginManager, hides
 * all four logo nodes and starts a coroutine. The coroutine shows each node in turn: first a
 * full-screen movie, then three animated logos, each kept visible for its clip's length.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;

public class LogoScene : MonoBehaviour
{
	public GameObject _GoogleLogoNode;
    public GameObject _Root93LogoNode;
    public GameObject _BrivivoLogoNode;
    public GameObject _ZaldenexLogoNode;
    public Animation _Root93LogoAnimation;
    public Animation _ZaldenexLogoAnimation;
	public Animator _LogoAnimator;

	void Start ()
    {
        // LoginManager 사용을 위함.
        LoginManager.Inst.Init();

		_GoogleLogoNode.SetActive(false);
        _BrivivoLogoNode.SetActive(false);
        _ZaldenexLogoNode.SetActive(false);
		_Root93LogoNode.SetActive(false);

		StartCoroutine(playLogo());
	}

	private IEnumerator playLogo()
	{
            _GoogleLogoNode.SetActive(true);

			// The movie is copied from the streaming-assets path to the persistent-data path only
			// when no copy exists there yet, reading the request by polling isDone.
			var p = "googleplay.mp4";

			// 파일을 읽기전용에서 읽기쓰기가능한 공간으로 이동
			var filepath = Application.persistentDataPath + "/" + p;

			if(System.IO.File.Exists(filepath) == false)
			{
				var www = new WWW(Application.streamingAssetsPath + "/" + p);

				while(www.isDone == false)
				{
				}

				System.IO.File.WriteAllBytes(filepath, www.bytes);
			}

			Handheld.PlayFullScreenMovie(p, Color.clear, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);

	        _GoogleLogoNode.SetActive(false);

            // Two end-of-frame waits separate the movie from the next logo.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            _ZaldenexLogoNode.SetActive(true);
            yield return new WaitForSeconds(_ZaldenexLogoAnimation.clip.length);
            _ZaldenexLogoNode.SetActive(false);

            _BrivivoLogoNode.SetActive(true);

            var runAni = _LogoAnimator.runtimeAnimatorController;

            // Waits only for the clip named logo_Animation2 in the animator's controller; if no
            // clip has that name, the logo is hidden without waiting.
            for (int i = 0; i < runAni.animationClips.Length; i++)
            {
                if (runAni.animationClips[i].name.Equals("logo_Animation2"))
                {
                    yield return new WaitForSeconds(runAni.animationClips[i].length);                 
                }
            }

            _BrivivoLogoNode.SetActive(false);

            _Root93LogoNode.SetActive(true);

            yield return new WaitForSeconds(_Root93LogoAnimation.clip.length);

			ChangeScene();
	}

    void ChangeScene()
    {
        SceneManager.LoadScene("sc_login");
    }
}
