/*
 * Subclass of BasketballPlayerController21 adding no behaviour of its own.
 */
using UnityEngine;
using RalreVio;

public class BasketballPlayerController21IA : BasketballPlayerController21
{
  public BasketballPlayerController21IA()
  {
  }
}
