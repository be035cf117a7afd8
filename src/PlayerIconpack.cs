/*
 * Rebuilds the row of status icons under p from PlayerControl.instance.effectlist. It destroys the
 * previous icons first, then creates one sprite per listed effect, except HITCOOLDOWN entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerIconpack : MonoBehaviour
{
	
	public GameObject p;
	public Sprite[] itemicon;
	private List<GameObject> icons= new List<GameObject>();
	
	public void UpdateIcon()
	{
		// With no player, the icons already shown are kept.
		if(PlayerControl.instance.mainplayer==null)
			return;
		for(int i=0;i<icons.Count;i++)
		{
			DestroyObject(icons[i]);
		}
		
		icons.Clear();
		
		int count=0;
		
		for(int i=0;i<PlayerControl.instance.effectlist.Count;i++)
		{
			if(PlayerControl.instance.effectlist [i].type==StateEffect.EFFECTTYPE.HITCOOLDOWN)
				continue;
			GameObject go=Instantiate(Resources.Load("prefabs/StateEffect/Effecticon")) as GameObject;
			go.transform.parent=p.transform;
			// The x offset comes from the list index, so it moves 0.12 units for each entry in
			// effectlist.
			go.transform.localPosition=new Vector3(i*0.12f,0,0);
			
			SpriteRenderer spriteRenderer=go.GetComponent<SpriteRenderer>();
			
			// SPEEDUP uses sprite 0, SPEEDDOWN 1, DEFENCE 3 and INVERT 4. Every other type falls
			// back to sprite 0, so an INVERT entry needs at least five sprites.
			if(PlayerControl.instance.effectlist [i].type==StateEffect.EFFECTTYPE.SPEEDUP)
				spriteRenderer.sprite=itemicon[0];
			else if(PlayerControl.instance.effectlist [i].type==StateEffect.EFFECTTYPE.SPEEDDOWN)
				spriteRenderer.sprite=itemicon[1];
			else if(PlayerControl.instance.effectlist [i].type==StateEffect.EFFECTTYPE.DEFENCE)
				spriteRenderer.sprite=itemicon[3];
			else if(PlayerControl.instance.effectlist [i].type==StateEffect.EFFECTTYPE.INVERT)
				spriteRenderer.sprite=itemicon[4];
			else 
				spriteRenderer.sprite=itemicon[0];
			
			icons.Add(go);
		}
		
	}
	
	
	
	
}
