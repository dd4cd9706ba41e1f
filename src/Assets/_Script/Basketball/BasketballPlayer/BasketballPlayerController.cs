/*
 * Turns touch drags into basketball shots. The base controller links to its player and receives
 * the per-frame callbacks. In the shooting controller, a drag start arms a gesture, each drag step
 * moves the shot pose and builds strength from fast upward motion, and a release or a stalled drag
 * turns strength and the left/right blend into a 2D input. GetShotResult maps that input to a shot
 * type and power, and the player's Shoot receives it. FixedUpdate eases the pose back to rest and
 * drains strength. Player must be set before OnControllerStart, and SetCanShoot(true) must come
 * before each shot because a shot clears it.
 */
using UnityEngine;

namespace RalreVio
{
    public abstract class BasketballPlayerController
    {
        /// <summary>
        /// Must be assigned before OnControllerStart, because the shooting controller caches its
        /// player from it there.
        /// </summary>
        public BasketballPlayer Player { get; set; }
        
        // Events
        public abstract void OnControllerStart();
        public abstract void OnControllerFixedUpdate();
        public abstract void OnControllerUpdate();
        public abstract void OnControllerLateUpdate();
        public abstract void OnControllerEnd();

        /// <summary>
        /// Returns null when Player is null or not of type T, since it uses an as-cast.
        /// </summary>
        public T GetPlayer<T>() where T : class { return this.Player as T; }
    }

    public class BasketballPlayerControllerShoot : BasketballPlayerController
    {
        /// <summary>
        /// Cached in OnControllerStart; every drag and shot method dereferences it, so none of them
        /// may run before that.
        /// </summary>
        private BasketballPlayerShoot _playerShoot;

        /// <summary>
        /// Gates shooting: drag start and release ignore input while it is false, FixedUpdate
        /// pushes the pose only while it is true, and a shot clears it.
        /// </summary>
        private	bool _bCanShoot;
        /// <summary>
        /// True from an accepted drag start until release; while false, OnShotDrag returns at once.
        /// </summary>
        private bool _bIsDragging;
        /// <summary>
        /// True from drag start until the release is processed; a release shoots only while it is
        /// set, and during a drag it lets strength decay.
        /// </summary>
        private	bool _bLookingForShotGesture;
        /// <summary>
        /// Set once the ball is shot; while set, FixedUpdate stops easing the pose back to rest,
        /// and only OnControllerStart or SetIsDragReleased clear it.
        /// </summary>
        private	bool _bIsReleased;
        
        /// <summary>
        /// SmoothDamp velocity state for the two pose values, zeroed at each drag start so a new
        /// drag does not carry over the last one's motion.
        /// </summary>
        private float _fShotAnimTimeSmoothVelocity;
        private float _fShotBlendLeftRightSmoothVelocity;
        
        /// <summary>
        /// Shot strength kept in [0,1], built by fast upward drag steps and lowered by decay or by
        /// a reset drain.
        /// </summary>
        private float _fCurrentStrength;
        private float _fCurrentDirection;
        /// <summary>
        /// Requests a gradual drain of strength to zero in FixedUpdate; cleared when the drain ends
        /// or a new drag starts.
        /// </summary>
        private bool _bResetStrength;
        // Events
        public override void OnControllerStart()
        {
            // Yields null unless Player is set and is a BasketballPlayerShoot.
            _playerShoot = GetPlayer<BasketballPlayerShoot>();
            _bCanShoot = false;
            _bIsDragging = false;
            _bIsReleased = false;
            _bLookingForShotGesture = false;
        }
        
        public override void OnControllerFixedUpdate()
        {
            // Starting from the player's current pose lets the easing continue from wherever the
            // drag left it.
            float fShotAnimationT		= _playerShoot.GetCurrentShotAnimT();
            float fShotAnimationHLRight	= _playerShoot.GetCurrentShotBlendLeftRight();
            
            // When not dragging the input release the animation is brought back to default values
            if( !_bIsDragging )
            {
                if( !_bIsReleased )
                {
                    // Eases the pose back at 3 units per second, so a full pose of 1 returns to 0
                    // in about a third of a second.
                    fShotAnimationT -= Time.deltaTime * 3.0f;
                    fShotAnimationT = Mathf.Clamp01( fShotAnimationT );
                    
                    // The blend moves toward 0 at 1.5 per second from whichever side it is on, and
                    // the clamp to that side's half-range stops it crossing zero: 0.01 minus a
                    // larger step ends at 0, not below.
                    if( !Mathf.Approximately(fShotAnimationHLRight, 0.0f) )
                    {
                        if( fShotAnimationHLRight > 0.0f )
                        {
                            fShotAnimationHLRight -= Time.deltaTime * 1.5f;
                            fShotAnimationHLRight = Mathf.Clamp( fShotAnimationHLRight, 0.0f, 1.0f );
                        }
                        else
                        {
                            fShotAnimationHLRight += Time.deltaTime * 1.5f;
                            fShotAnimationHLRight = Mathf.Clamp( fShotAnimationHLRight, -1.0f, 0.0f );
                        }
                    }
                }
            }
            else if( _bLookingForShotGesture )
            {
                // While a gesture is tracked, strength leaks away at the configured rate, so a
                // slow or paused drag loses what it had built.
                _fCurrentStrength -= Time.deltaTime * GlobalParams._fShotStrengthDecaySpeed;
                _fCurrentStrength = Mathf.Clamp01(_fCurrentStrength);
            }
			
            // The pose is pushed only while shooting is allowed; during a drag the values read
            // above are written back unchanged.
            if (_bCanShoot)
            {
                GetPlayer<BasketballPlayerShoot>().SetShotAnimationState(fShotAnimationT, fShotAnimationHLRight);
            }
            
            // Drains at 8 per second, so a strength of 1 reaches 0 in 0.125 s; the flag clears
            // only when the value drops below zero, so a strength that is exactly 0 leaves it set
            // until the next drag start.
            if (_bResetStrength && _fCurrentStrength > 0.0f)
            {
                _fCurrentStrength -= Time.deltaTime * 8.0f;
                
                if (_fCurrentStrength < 0.0f)
                {
                    _fCurrentStrength = 0.0f;
                    _bResetStrength = false;
                }
            }
        } // OnControllerFixedUpdate()
        
        public override void OnControllerUpdate()
        {
        }
        public override void OnControllerLateUpdate()
        {
        }
        public override void OnControllerEnd() { }

        /// <summary>
        /// Called when a shot drag has been detected by the Input
        /// </summary>
        /// <param name="info"></param>
        public void OnShotDragStart(InputShootController.TouchInputInfo info)
        {
            // Ignoring the start also leaves _bIsDragging false, so the drag steps that follow do
            // nothing.
            if (!_bCanShoot)
                return;

            // Each gesture starts from zero strength and cancels any pending drain.
            _fCurrentStrength = 0.0f;
                
            _bIsDragging = true;
            _bResetStrength = false;
            _bLookingForShotGesture = true;
            
            // Set shoot animation to standby position
            _playerShoot.SetShotAnimationState(0.0f, 0.0f);
            
            _fShotAnimTimeSmoothVelocity = 0.0f;
            _fShotBlendLeftRightSmoothVelocity = 0.0f;
        }
        /// <summary>
        /// Called when a shot drag has been detected by the Input
        /// </summary>
        /// <param name="info"></param>
        public void OnShotDrag(InputShootController.TouchInputInfo info)
        {
            if (!_bIsDragging)
                return;
                
            // Upward drag moves the pose by 0.005 per pixel, so 40 pixels adds 0.2, clamped to
            // [0,1] and then smoothed over a very short 0.01 s.
            float fShotAnimTime = Mathf.Clamp(_playerShoot.GetCurrentShotAnimT() + info._v2Delta.y * 0.005f, 0.0f, 1.0f);
            
            float fNewShotAnimTime = Mathf.SmoothDamp(_playerShoot.GetCurrentShotAnimT(), fShotAnimTime, ref _fShotAnimTimeSmoothVelocity, 0.01f);
            
            // The blend is the horizontal offset from the drag start as a fraction of screen
            // width, divided by the configured range and clamped to [-1,1]: 108 px right on a 1080
            // px screen with a range of 0.2 gives 0.1 / 0.2 = 0.5.
            float fShotBlendLeftRight = Mathf.Clamp((info._v2Position.x - info._v2DragStart.x) / Screen.width / GlobalParams._fLeftRightNormalizedScreenRange, -1.0f, 1.0f);
            
            float fNewShotBlendLeftRight = Mathf.SmoothDamp(_playerShoot.GetCurrentShotBlendLeftRight(), fShotBlendLeftRight, ref _fShotBlendLeftRightSmoothVelocity, 0.01f);
            
            // Dividing by screen height makes the same gesture give the same speed at any
            // resolution.
            float fShotStrengthVelocity = info._v2Delta.y / Screen.height * GlobalParams._fShotDragVelocityMultiplier;
            
            bool bTryRelease = false;
            
            // Only steps faster than the minimum add strength; a slower, stopped or downward step
            // ends the gesture through the release below, after this step's pose has been applied.
            if (fShotStrengthVelocity > GlobalParams._fMinShotDragVelocity)
            {
                _fCurrentStrength += fShotStrengthVelocity;
            }
            else
            {
                bTryRelease = true;
            }
            
            _fCurrentStrength = Mathf.Clamp01(_fCurrentStrength);
            _fCurrentDirection = fNewShotBlendLeftRight;
            
            _playerShoot.SetShotAnimationState(fNewShotAnimTime, fNewShotBlendLeftRight);
            
            // The release clears _bIsDragging, so later drag events from the same touch are
            // ignored until a new drag start.
            if (bTryRelease)
            {
                OnShotDragRelease(info);
            }
        }
        /// <summary>
        /// Called when a shot release has been detected by the Input
        /// </summary>
        /// <param name="info"></param>
        public void OnShotDragRelease(InputShootController.TouchInputInfo info)
        {
            // Cleared before the early return so the drag ends even when no shot can be taken.
            _bIsDragging = false;
            
            if (!_bCanShoot || !_bLookingForShotGesture)
                return; // Not shootable
            
            // Too little strength ends the gesture without a shot and leaves _bCanShoot set, so
            // the player can drag again.
            if (IsDragReleaseBallShot(_fCurrentStrength))
            {
                BasketballGameShoot basketballGameShootController = Player.GetGame<BasketballGameShoot>();

                _bIsReleased = true;
                
                // The input is the player's current left/right blend plus strength remapped from
                // [0,1] to [-1,1]: 0.5 becomes 0, 0.25 becomes -0.5 and 1 stays 1.
                BallBehaviour.ShotResult shotResult = GetShotResult(_playerShoot, basketballGameShootController.GetShotDifficulty(Player), basketballGameShootController.GetRim().transform, new Vector2(_playerShoot.GetCurrentShotBlendLeftRight(), _fCurrentStrength * 2.0f - 1.0f));
                
                _playerShoot.Shoot(shotResult);
                
                // Further drags are ignored until the game calls SetCanShoot(true) again.
                _bCanShoot = false;
            }
            
            _bLookingForShotGesture = false;
        }

        /// <summary>
        /// Shoots with an input given by the caller, skipping the strength check and the _bCanShoot
        /// gate, and leaves the same state as a successful release.
        /// </summary>
        public void AutomaticShot(Vector2 v2ShotInput)
        {
            _bIsDragging = false;

            BasketballGameShoot basketballGameShootController = Player.GetGame<BasketballGameShoot>();

            _bIsReleased = true;

            BallBehaviour.ShotResult shotResult = GetShotResult(_playerShoot, basketballGameShootController.GetShotDifficulty(Player), basketballGameShootController.GetRim().transform, v2ShotInput);

            _playerShoot.Shoot(shotResult);

            _bCanShoot = false;

            _bLookingForShotGesture = false;
        }
        
        /// <summary>
        /// Each call adds another subscription, so two calls make every handler run twice per
        /// event; pair each call with one RemoveInputDelegates.
        /// </summary>
        public void SetupInputDelegates(InputShootController input)
        {
            // Setup delegates
            input.OnShotDragStart += OnShotDragStart;
            input.OnShotDrag += OnShotDrag;
            input.OnShotDragRelease += OnShotDragRelease;
        }
        public void RemoveInputDelegates(InputShootController input)
        {
            // Remove delegates
            input.OnShotDragStart -= OnShotDragStart;
            input.OnShotDrag -= OnShotDrag;
            input.OnShotDragRelease -= OnShotDragRelease;
        }
        
        public bool CanShoot()
        {
            return _bCanShoot;
        }
        public void SetCanShoot(bool bValue)
        {
            _bCanShoot = bValue;
        }
        
        public bool IsReleased()
        {
            return _bIsReleased;
        }
        public void SetIsDragReleased(bool bValue)
        {
            _bIsReleased = bValue;
        }
        
        public float GetCurrentStrengthInput()
        {
            return _fCurrentStrength;
        }
        /// <summary>
        /// Strength is not zeroed at once; FixedUpdate drains it over time.
        /// </summary>
        public void ResetCurrentStrengthValue()
        {
            _bResetStrength = true;
        }
        
        public float GetCurrentDirectionInput()
        {
            return _fCurrentDirection;
        }

        /// <summary>
        /// Strictly greater: a strength equal to the minimum does not shoot.
        /// </summary>
        public static bool IsDragReleaseBallShot(float fStrength)
        {
            if (fStrength > GlobalParams._fMinShotDragRelease)
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Tests the first component against the _fMaxInputLateral* bands in the order written,
        /// then the second against the near/far thresholds inside that band, where the first
        /// matching else-if wins. Input that matches no branch, or lies outside every band, keeps
        /// the default Miss_Air. Power comes from horizontal distance to the rim.
        /// </summary>
        public static BallBehaviour.ShotResult GetShotResult(BasketballPlayer player, ShotDifficulty difficulty, Transform tfRim, Vector2 v2ShotInput)
        {
            float fNearFar = v2ShotInput.x;
            float fLateral = v2ShotInput.y;
            
            // 1. Calculate normalized position, MiddleTop is 0, BottomLeft is (-1,-1)  and TopRight is (1,1)
			BallBehaviour.ShotType shotType = BallBehaviour.ShotType.Miss_Air;

			// The innermost band is the only one that can give Success_Clean; outside the clean
			// and rim limits, negative second components give rim or air misses, and positive ones
			// step through board outcomes by the far thresholds.
			if(System.Math.Abs(fNearFar) <= difficulty._fMaxInputLateralCleanShot)
			{
				if(Mathf.Abs(fLateral) <= difficulty._fMaxInputNearFarCleanShot)
				{
					shotType = BallBehaviour.ShotType.Success_Clean;
				}
				else if(Mathf.Abs(fLateral) <= difficulty._fMaxInputNearFarRimSuccess)
				{
					shotType = BallBehaviour.ShotType.Success_Rim;
				}
				else if(fLateral < 0.0f && fLateral > difficulty._fMinInputNearRimMiss)
				{
					shotType = BallBehaviour.ShotType.Miss_Rim;
				}
				else if(fLateral < 0.0f && fLateral >= difficulty._fMinInputNearAirball)
				{
					shotType = BallBehaviour.ShotType.Miss_Air;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardSuccess)
				{
					shotType = BallBehaviour.ShotType.Success_Board;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardRimSuccess)
				{
					shotType = BallBehaviour.ShotType.Success_BoardRim;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardRimMiss)
				{
					shotType = BallBehaviour.ShotType.Miss_BoardRim;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoard)
				{
					shotType = BallBehaviour.ShotType.Miss_Board;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarAirball)
				{
					shotType = BallBehaviour.ShotType.Miss_Air;
				}
			}
			else if( Mathf.Abs( fNearFar ) <= difficulty._fMaxInputLateralRimSuccess )
			{
				if(Mathf.Abs(fLateral) <= difficulty._fMaxInputNearFarRimSuccess)
				{
					shotType = BallBehaviour.ShotType.Success_Rim;
				}
				else if(fLateral < 0.0f && fLateral > difficulty._fMinInputNearRimMiss)
				{
					shotType = BallBehaviour.ShotType.Miss_Rim;
				}
				else if(fLateral < 0.0f && fLateral >= difficulty._fMinInputNearAirball)
				{
					shotType = BallBehaviour.ShotType.Miss_Air;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardSuccess)
				{
					shotType = BallBehaviour.ShotType.Success_Board;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardRimSuccess)
				{
					shotType = BallBehaviour.ShotType.Success_BoardRim;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardRimMiss)
				{
					shotType = BallBehaviour.ShotType.Miss_BoardRim;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoard)
				{
					shotType = BallBehaviour.ShotType.Miss_Board;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarAirball)
				{
					shotType = BallBehaviour.ShotType.Miss_Air;
				}
			}
			else if( Mathf.Abs( fNearFar ) <= difficulty._fMaxInputLateralRimMiss )
			{
				if(fLateral < 0.0f && fLateral > difficulty._fMinInputNearRimMiss)
				{
					shotType = BallBehaviour.ShotType.Miss_Rim;
				}
				else if(fLateral < 0.0f && fLateral >= difficulty._fMinInputNearAirball)
				{
					shotType = BallBehaviour.ShotType.Miss_Air;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardSuccess)
				{
					shotType = BallBehaviour.ShotType.Miss_Rim;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardRimSuccess)
				{
					shotType = BallBehaviour.ShotType.Miss_Rim;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardRimMiss)
				{
					shotType = BallBehaviour.ShotType.Miss_BoardRim;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoard)
				{
					shotType = BallBehaviour.ShotType.Miss_Board;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarAirball)
				{
					shotType = BallBehaviour.ShotType.Miss_Air;
				}
			}
			else if( Mathf.Abs( fNearFar ) <= difficulty._fMaxInputLateralBoard )
			{
				if(fLateral < 0.0f && fLateral > difficulty._fMinInputNearRimMiss)
				{
					shotType = BallBehaviour.ShotType.Miss_Rim;
				}
				else if(fLateral < 0.0f && fLateral >= difficulty._fMinInputNearAirball)
				{
					shotType = BallBehaviour.ShotType.Miss_Air;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardSuccess)
				{
					shotType = BallBehaviour.ShotType.Miss_Board;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardRimSuccess)
				{
					shotType = BallBehaviour.ShotType.Miss_Board;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoardRimMiss)
				{
					shotType = BallBehaviour.ShotType.Miss_Board;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarBoard)
				{
					shotType = BallBehaviour.ShotType.Miss_Board;
				}
				else if(fLateral > 0.0f && fLateral < difficulty._fMaxInputFarAirball)
				{
					shotType = BallBehaviour.ShotType.Miss_Air;
				}
			}
			else if( Mathf.Abs( fNearFar ) <= difficulty._fMaxInputLateralAirball )
			{
				// Same as the default, so inputs here get the same result as inputs beyond every
				// band.
				shotType = BallBehaviour.ShotType.Miss_Air;
			}
            
            // 2. Calculate power
            Vector3 v3Direction = tfRim.position - player.GetPlayerGameObject().transform.position;
            // Height is dropped so only horizontal distance sets the power.
            v3Direction.y = 0.0f;
            
            // Power grows by 1.2 per 6.25 units of distance: 12.5 units gives 2.4, while anything
            // under 6.25 units comes out below 1.2 and is raised to that floor, e.g. 5 units gives
            // 0.96 and then 1.2.
            float fPower = v3Direction.magnitude * 1.2f / 6.25f;
            
            fPower = (fPower < 1.2f ? 1.2f : fPower);
            
            return new BallBehaviour.ShotResult(shotType, new Vector2(fNearFar, fLateral), fPower);
        }

        public static BallBehaviour.ShotResult GetRandomShotSuccess(BasketballPlayer player, ShotDifficulty difficulty, Transform tfRim)
        {
            // The first component is drawn within ±_fMaxInputLateralRimSuccess and the second from
            // -_fMaxInputNearFarRimSuccess to _fMaxInputFarBoardRimSuccess, and the draw is then
            // classified by GetShotResult.
            float fLateral		= Random.Range( -(difficulty._fMaxInputLateralRimSuccess), (difficulty._fMaxInputLateralRimSuccess) );
            float fNearFar 		= Random.Range( -(difficulty._fMaxInputNearFarRimSuccess), (difficulty._fMaxInputFarBoardRimSuccess) );
            
            return GetShotResult(player, difficulty, tfRim, new Vector2(fLateral, fNearFar));
        }
        
        public static BallBehaviour.ShotResult GetRandomShotSuccessNotClean(BasketballPlayer player, ShotDifficulty difficulty, Transform tfRim)
        {
            // Each component takes a side by a coin flip, negative unless the flip passes, and
            // lies between just outside its clean limit (the 0.001 offset leaves out the limit
            // itself) and its rim-success limit.
            float fLateral		= Random.Range( -(difficulty._fMaxInputLateralRimSuccess), -(difficulty._fMaxInputLateralCleanShot + 0.001f ) );
            
            if( Random.value < 0.5f )
            {
                fLateral = Random.Range( (difficulty._fMaxInputLateralCleanShot + 0.001f), (difficulty._fMaxInputLateralRimSuccess) );
            }
            
            float fNearFar 		= Random.Range( -(difficulty._fMaxInputNearFarRimSuccess), -(difficulty._fMaxInputNearFarCleanShot + 0.001f ) );
            
            if( Random.value < 0.5f )
            {
                fNearFar = Random.Range( (difficulty._fMaxInputNearFarCleanShot + 0.001f), (difficulty._fMaxInputFarBoardRimSuccess) );
            }
            
            return GetShotResult(player, difficulty, tfRim, new Vector2(fLateral, fNearFar));
        }

        public static BallBehaviour.ShotResult GetRandomShotFail(BasketballPlayer player, ShotDifficulty difficulty, Transform tfRim)
        {
            // Two independent coin flips choose each component's side; the first is true below
            // 0.5, the second above it.
            bool bLateralMiss	= Random.value < 0.5f ? true : false;
            bool bNearFarMiss 	= Random.value > 0.5f ? true : false;
            
            float fLateral = 0.0f;
            float fNearFar  = 0.0f;
            
            if( bLateralMiss )
            {
                // The first component lies between just past the rim-success band and 0.1 past the
                // board band, on the chosen side.
                fLateral = Random.Range( -((difficulty._fMaxInputLateralBoard) + 0.1f), -((difficulty._fMaxInputLateralRimSuccess) + 0.001f ) );
            }
            else
            {
                fLateral = Random.Range( ((difficulty._fMaxInputLateralRimSuccess)+ 0.001f), ((difficulty._fMaxInputLateralBoard) + 0.1f ) );
            }
            
            if( bNearFarMiss )
            {
                // The second component is either far, from _fMaxInputFarBoardRimMiss to 0.1 past
                // _fMaxInputFarBoard, or near, in a negative range ending at
                // -(_fMaxInputNearFarRimSuccess + 0.001).
                fNearFar = Random.Range( ((difficulty._fMaxInputFarBoardRimMiss)), ((difficulty._fMaxInputFarBoard) + 0.1f) );
            }
            else
            {
                fNearFar = Random.Range( -((difficulty._fMinInputNearRimMiss) + 0.1f), -((difficulty._fMaxInputNearFarRimSuccess) + 0.001f) );
            }
            
            return GetShotResult(player, difficulty, tfRim, new Vector2(fLateral, fNearFar));
        }
    }
}
