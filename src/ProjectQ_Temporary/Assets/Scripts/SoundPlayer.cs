/*
 * Plays _AudioClip once through SoundManager after _PlayDelaySec seconds, restarting the countdown
 * each time the object is enabled.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour {

	public AudioClip _AudioClip;
	public float _PlayDelaySec;
	private float _leftPlayDelaySec;
	private bool _playSound;
	// Use this for initialization
	void OnEnable () {
		if( null == _AudioClip)
			return;

		_playSound = false;
		_leftPlayDelaySec = _PlayDelaySec;
	}
	
	// Update is called once per frame
	void Update () {
		if( _playSound )
			return;
		_leftPlayDelaySec -= Time.deltaTime;
		if( _leftPlayDelaySec <= 0)
		{
			_playSound = true;
			SBehaviourSingleton<SoundManager>.Inst.PlaySound( _AudioClip );
		}
	}
}
