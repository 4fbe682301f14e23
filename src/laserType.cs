/*
 * Laser behaviours: fixed in place, moving, or rotating.
 */
using UnityEngine;

[System.Serializable]
public enum laserType {
	Static,
	Moving,
	Rotating
};
