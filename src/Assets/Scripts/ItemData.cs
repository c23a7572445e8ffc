/*
 * Holds the pixel data for one fillable region and measures how much of it has been painted. The
 * constructor counts the non-transparent pixels of the check array as Max. getCurrent rescans the
 * base texture and counts the pixels that are neither transparent nor pure white, so comparing
 * Current to Max gives progress.
 */
using UnityEngine;

public class ItemData {

	private Color[] check;
	private Vector2 p3;
	private float scale = 1;
	private int checkWidth;
	private int checkHeight;
	private Texture2D baseDraw;
	private long max = 0;
	private long current = 0;

	public ItemData(Color[] p_check,Vector2 p_p3,float p_scale,int p_checkWidth,int p_checkHeight,Texture2D p_baseDraw){
		this.check = p_check;
		this.p3 = p_p3;
		this.scale = p_scale;
		this.checkWidth = p_checkWidth;
		this.checkHeight = p_checkHeight;
		this.baseDraw = p_baseDraw;
		for(long i=1;i<=p_check.LongLength;i++){
			if(!p_check[i-1].a.Equals(0)){
				max++;
			}
		}
	}
	public void Dispose(){
		check = null;
		baseDraw = null;
	}

	public Color[] Check{
		get{
			return this.check;
		}
	}
	public Vector2 P3{
		get{
			return this.p3;
		}
	}
	public float SCALE{
		get{
			return this.scale;
		}
	}
	public int CheckWidth{
		get{
			return this.checkWidth;
		}
	}
	public int CheckHeight{
		get{
			return this.checkHeight;
		}
	}
	public Texture2D BaseDraw{
		get{
			return this.baseDraw;
		}
	}
	public long Max{
		get{
			return this.max;
		}
	}
	public long Current{
		get{
			return this.current;
		}
		set{
			this.current = value;
		}
	}
	public long getCurrent(){
		// Resets the count before each scan, so repeated calls do not accumulate.
		current = 0;
		Color[] baseCheck = this.baseDraw.GetPixels();
		for(long i=1;i <= baseCheck.LongLength;i++){
			// A pixel whose alpha is exactly zero, or that exactly equals Color.white, counts as
			// unpainted; a near-white pixel counts as painted.
			if(!baseCheck[i-1].a.Equals(0) && !baseCheck[i-1].Equals(Color.white)){
				current++;
			}
		}
		return current;
	}
}
