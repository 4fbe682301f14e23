// Stand-in for the Colorful image effects (CC_ChannelMixer, CC_BleachBypass, CC_Glitch), written from the calls in src/.
using UnityEngine;

public class CC_ChannelMixer : MonoBehaviour { }

public class CC_BleachBypass : MonoBehaviour { }

public class CC_Glitch : MonoBehaviour
{
	public Texture glitchTex;
	public Vector2 myOffset;
}
