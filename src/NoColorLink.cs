/*
 * Indicator that stores a neighbour's colour and shows a texture chosen by it.
 */
using UnityEngine;

public class NoColorLink : AnimatedBehaviour {
  public Block.Color color;

  public void Init(Block.Color color) {
    this.color = color;
    GetComponent<MeshRenderer>().material.mainTexture = TextureCache.SharedInstance.Get("NoColorLinked" + color);
  }
}
