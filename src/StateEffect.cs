/*
 * Data component for one effect: its type, a lifecycle state, a remaining cooldown, and three
 * parameters, of which v1 is the speed multiplier.
 */
using UnityEngine;

public class StateEffect : MonoBehaviour {

	public EFFECTTYPE type;
	[HideInInspector]
	public EFFECTSTATE state;
	public float cooldown;

	public float v1;
	public float v2;

	public float v3;

	public enum EFFECTSTATE
	{
		EFFECT_BEGIN,
		EFFECT_RUNNING,
		EFFECT_FINISH,

	}
	public enum EFFECTTYPE
	{
		NONE,
		STUN,
		SPEEDUP,
		SPEEDUP2,
		DEFENCE,
		HIDDEN, 
		ALLOWTIP,
		HITCOOLDOWN,
		SPEEDDOWN,
		ICED,
		INVERT,
		SMALLHITCOOLDOWN,
		
		
	}





}
