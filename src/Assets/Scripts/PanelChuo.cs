/*
 * Plays a stamp animation that reveals a score. The chuo object moves and rotates into place over
 * 0.35 s. After a further 0.3 s it swings to 45 degrees and slides back to where it started, and
 * the text and heng appear. It then hides, the panel scales to zero on Z over 1.1 s, broadcasts
 * onChuoCallBack and destroys itself.
 */
using UnityEngine;
using DG.Tweening;

public class PanelChuo : MonoBehaviour {

	public GameObject chuo;
	public GameObject heng;
	public GameObject text;

	void Start () {
	}

	void init(string score){
		this.gameObject.transform.localScale = new Vector3 (UIadaptation.getOnly (), UIadaptation.getOnly (), 1);
		text.GetComponent<MeshRenderer> ().enabled = false;
		heng.SetActive (false);
		text.GetComponent<tk2dTextMesh> ().text = score;
		Vector3 v3 = chuo.transform.localPosition;
		chuo.transform.DOLocalMove (Vector3.zero, 0.35f);

		chuo.transform.DOLocalRotate (Vector3.zero, 0.35f).OnComplete (delegate() {
			chuo.transform.DOLocalRotate(new Vector3(0,0,45),0.2f).OnStart(delegate() {
				AudioManagerScript.getInstance().playWin();
				chuo.transform.DOLocalMove(v3,0.2f);
				text.GetComponent<MeshRenderer>().enabled = true;
				heng.SetActive(true);
			}).SetDelay(0.3f).OnComplete(delegate() {
				chuo.SetActive(false);
				this.gameObject.transform.DOScaleZ(0,1.1f).OnComplete(delegate() {
					Messenger.Broadcast("onChuoCallBack");
					Destroy(this.gameObject);
				});
			});
		});
	}
}
