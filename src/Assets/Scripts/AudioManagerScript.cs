/*
 * Plays music and sound effects through AudioSources on child objects found by name, with clips
 * looked up by name in the clips array or, for drawing sounds, in a table filled by
 * setEffectCanvas. Looping channels go through playLoop, which leaves a playing source alone,
 * while one-shot effects share the effect child and cut each other off. The effects check
 * Exchange.effectSound == 1 before playing; playBG and playCanvas do not. A missing child or clip
 * makes a call do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManagerScript : MonoBehaviour {

	public AudioClip[] clips;

	/// <summary>
	/// Set by the latest Awake; getInstance returns null until one has run.
	/// </summary>
	private static AudioManagerScript am;

	private Dictionary<string,AudioClip> canvasClips = new Dictionary<string,AudioClip>();

	public static AudioManagerScript getInstance(){
		return am;
	}

	void Awake () {
		am = this;
		DontDestroyOnLoad (this);
	}

	void Start () {
	}

	void Update () {
	}

	//音乐 (调用者判断 Exchange.bgSound)
	public void playBG(bool isPlay){
		if(isPlay){
			playLoop("bg","bg");
		}else{
			stopSource("bg");
		}
	}
	/// <summary>
	/// The same canvasN clip already playing returns early, so the music is not restarted.
	/// Otherwise the source is stopped first, because playLoop ignores a playing source. Example:
	/// with canvas2 playing, playCanvas(3) stops it and loops canvas3.
	/// </summary>
	public void playCanvas(int canvasNum){
		AudioSource source = getSource("canvas");
		if(source != null && source.clip != null && source.clip.name.Equals("canvas" + canvasNum) && source.isPlaying){
			return;
		}
		stopSource("canvas");
		playLoop("canvas","canvas" + canvasNum);
	}
	public void stopCanvas(){
		stopSource("canvas");
	}

	//循环音效
	public void playEffectCommon(int index){
		if(Exchange.effectSound == 1){
			playLoop("common" + index,"common" + index);
		}
	}
	public void stopEffectCommon(int index){
		stopSource("common" + index);
	}
	public void playInGaming(bool isPlay){
		if(isPlay){
			if(Exchange.effectSound == 1){
				playLoop("inGaming","inGaming");
			}
		}else{
			stopSource("inGaming");
		}
	}
	public void playPaint(bool isPlay){
		if(isPlay){
			if(Exchange.effectSound == 1){
				playLoop("paint","paint");
			}
		}else{
			stopSource("paint");
		}
	}

	//单次音效
	public void playButton(){
		playEffect("button");
	}
	public void playWin(){
		playEffect("win");
	}
	public void playTiny(){
		playEffect("tiny");
	}
	public void playScaleTo(){
		playEffect("scaleTo");
	}
	public void playPenSmile(){
		playEffect("penSmile");
	}
	public void playCanvasButton(string canvasNum){
		playEffect("canvasButton" + canvasNum);
	}
	public void playEffectCommonInGaming(int index){
		playEffect("inGaming" + index);
	}

	//画的声音 (soundCanvasN*.sytatra)
	public void setEffectCanvas(Object[] obs){
		stopSource("canvasEffect");
		AudioSource source = getSource("canvasEffect");
		if(source != null){
			source.clip = null;
		}
		canvasClips.Clear();
		if(obs == null){
			return;
		}
		for(int i=0;i<obs.Length;i++){
			AudioClip clip = obs[i] as AudioClip;
			if(clip != null){
				canvasClips[clip.name] = clip;
			}
		}
	}
	/// <summary>
	/// A null or unknown name plays nothing. A found clip replaces whatever canvasEffect was
	/// playing and plays once.
	/// </summary>
	public void playEffectCanvasInGaming(string clipName){
		if(Exchange.effectSound != 1){
			return;
		}
		AudioClip clip;
		if(clipName == null || !canvasClips.TryGetValue(clipName,out clip)){
			return;
		}
		AudioSource source = getSource("canvasEffect");
		if(source != null){
			source.Stop();
			source.loop = false;
			source.clip = clip;
			source.Play();
		}
	}
	public void stopHaha(){
		stopSource("canvasEffect");
	}

	private AudioSource getSource(string sourceName){
		Transform t = transform.Find(sourceName);
		if(t == null){
			return null;
		}
		return t.GetComponent<AudioSource>();
	}
	/// <summary>
	/// The first clip with the name wins.
	/// </summary>
	private AudioClip getClip(string clipName){
		if(clips == null){
			return null;
		}
		for(int i=0;i<clips.Length;i++){
			if(clips[i] != null && clips[i].name.Equals(clipName)){
				return clips[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Returns when the source is playing, whatever its clip, so the source must be stopped before
	/// its clip can change.
	/// </summary>
	private void playLoop(string sourceName,string clipName){
		AudioSource source = getSource(sourceName);
		if(source == null){
			return;
		}
		if(source.isPlaying){
			return;
		}
		AudioClip clip = getClip(clipName);
		if(clip == null){
			return;
		}
		source.clip = clip;
		source.loop = true;
		source.Play();
	}
	private void playEffect(string clipName){
		if(Exchange.effectSound != 1){
			return;
		}
		AudioSource source = getSource("effect");
		AudioClip clip = getClip(clipName);
		if(source == null || clip == null){
			return;
		}
		source.Stop();
		source.loop = false;
		source.clip = clip;
		source.Play();
	}
	private void stopSource(string sourceName){
		AudioSource source = getSource(sourceName);
		if(source != null){
			source.Stop();
		}
	}
}
