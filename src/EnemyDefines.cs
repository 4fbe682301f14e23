using UnityEngine;

//These are the different enemy types we want to support
[System.Serializable]
public enum enemyTypes {
	simple,
	model5,
	jetpacked,
	heavyArmored,
	grenader
};

//These are the different citizen types we want to support
[System.Serializable]
public enum citizenTypes {
	simple,
	smoking,
	lady,
	techie
};

/// <summary>
/// Unity stores these enums by position, so inserting or reordering values changes what saved
/// scenes and prefabs hold.
/// </summary>
[System.Serializable]
public enum AIState { 															
	Idle,			//Stop and stand around, don't do anything		

	Walk,			//Walk from waypoint to waypoint				
	Turn,			//Turn, used to make a speedometer				
	Exclam,			//Make an exclamative sound (when surprised)	

	Relax,			//Low alarm level								
	Alert,			//Medium alarm level							
	Search,			//Seaching for player				
	Attack,			//Killing the player					
	KnockOut,		//Knockout the player							
	
	Sleep,			//STAYDOWN										
	WakeUp,
}

/// <summary>
/// The first eleven values line up with AIState. FindNextAttack and Electrocuted sit where Attack
/// and KnockOut do, so an int cast keeps only that pairing.
/// </summary>
[System.Serializable]
public enum model5State {
	Idle,			//Stop and stand around, don't do anything		

	Walk,			//Walk from waypoint to waypoint				
	Turn,			//Turn, used to make a speedometer				
	Exclam,			//Make an exclamative sound (when surprised)	

	Relax,			//Low alarm level								
	Alert,			//Medium alarm level							
	Search,			//Seaching for player				
	FindNextAttack,	//Killing the player					
	Electrocuted,	//Knockout the player
	
	Sleep,			//STAYDOWN		
	WakeUp,
	
	//Jetpacker specific
	Shoot,			//Shoots bullets at the player 
	Punch,			//works like Shoot State but makes an other animation (turning Model5.Shoot to false)
	
	//Grenader specific
	Grenade			//Throws grenades
}
