/*
 * Controller for 21 players; adds nothing to BasketballPlayerControllerShoot.
 */
using UnityEngine;
using RalreVio;

public class BasketballPlayerController21 : BasketballPlayerControllerShoot
{
  public BasketballPlayerController21()
  {
  }
}
