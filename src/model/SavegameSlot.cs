/*
 * A save slot entry whose colour and brick image are read lazily from attributes of its node and
 * cached after the first non-empty read.
 */
using UnityEngine;
namespace model
{
	public class SavegameSlot : ModelEntry
	{
		public enum SavegameState
		{
			Add,
			Active,
			Inactive
		}
		
		public SavegameState State { get; set; }
	
		/// <summary>
		/// Magenta marks "not parsed yet". The "color" attribute holds 0–255 components, so
		/// "255,128,0" gives (1, 0.502, 0).
		/// </summary>
		Color color = Color.magenta;
	    public Color Color {
	        get {  if(color == Color.magenta )	
				{	
					string cr =	GetAttrValue("color");
					if( cr ==string.Empty)
					{
						return color; 
					}
					string[] colors = cr.Split(new char[]{','});
					color = new Color(float.Parse(colors[0])/255f,float.Parse(colors[1])/255f,float.Parse(colors[2])/255f) ;  	
				}
				return color;}
	    }
		string brickImage = string.Empty;
		public string BrickImage {
			get { if(brickImage == string.Empty)
				{
					brickImage = GetAttrValue ("brickimage"); 
				}
				return brickImage;	
			}
	    }
	}

}
