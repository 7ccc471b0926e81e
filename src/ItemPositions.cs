/*
 * A serializable pair of lists of 2D positions and game objects, so Unity can store it with its
 * owner.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public struct ItemPositions {
	public List<Vector2> positions;
	public List<GameObject> gameObjects;
}
