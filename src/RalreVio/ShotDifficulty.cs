/*
 * Holds one set of shot thresholds, copied from GlobalParams when constructed, and can scale them
 * by a factor through the * operator to make a new set. The fields are public and can be changed
 * after construction.
 */
using UnityEngine;

namespace RalreVio
{
    public class ShotDifficulty
    {
        public float _fMaxInputLateralCleanShot;
        public float _fMaxInputLateralRimSuccess;
        public float _fMaxInputLateralRimMiss;
        public float _fMaxInputLateralBoard;
        public float _fMaxInputLateralAirball;
    
        public float _fMaxInputNearFarCleanShot;
        public float _fMaxInputNearFarRimSuccess;
    
        public float _fMinInputNearRimMiss;
        public float _fMinInputNearAirball;
    
        public float _fMaxInputFarBoardSuccess;
        public float _fMaxInputFarBoardRimSuccess;
        public float _fMaxInputFarBoardRimMiss;
        public float _fMaxInputFarBoard;
        public float _fMaxInputFarAirball;

        public ShotDifficulty() {
            _fMaxInputLateralCleanShot = GlobalParams._fMaxInputLateralCleanShot;
            _fMaxInputLateralRimSuccess = GlobalParams._fMaxInputLateralRimSuccess;
            _fMaxInputLateralRimMiss = GlobalParams._fMaxInputLateralRimMiss;
            _fMaxInputLateralBoard = GlobalParams._fMaxInputLateralBoard;
            _fMaxInputLateralAirball = GlobalParams._fMaxInputLateralAirball;

            _fMaxInputNearFarCleanShot = GlobalParams._fMaxInputNearFarCleanShot;
            _fMaxInputNearFarRimSuccess = GlobalParams._fMaxInputNearFarRimSuccess;
            _fMinInputNearRimMiss = GlobalParams._fMinInputNearRimMiss;
            _fMinInputNearAirball = GlobalParams._fMinInputNearAirball;

            _fMaxInputFarBoardSuccess = GlobalParams._fMaxInputFarBoardSuccess;
            _fMaxInputFarBoardRimSuccess = GlobalParams._fMaxInputFarBoardRimSuccess;
            _fMaxInputFarBoardRimMiss = GlobalParams._fMaxInputFarBoardRimMiss;
            _fMaxInputFarBoard = GlobalParams._fMaxInputFarBoard;
            _fMaxInputFarAirball = GlobalParams._fMaxInputFarAirball;
        }
    
        /// <summary>
        /// Built once, when the class is first used, so later changes to GlobalParams do not reach
        /// it; it is a single shared mutable instance, so changing its fields affects every user.
        /// </summary>
        public static ShotDifficulty Default = new ShotDifficulty();

        //this is to modulate the shots
        public static ShotDifficulty operator *(ShotDifficulty difficulty, float fModulate) {
            // Only the near/far and far-board thresholds are multiplied: with a factor of 1.2, 0.8
            // becomes 0.96. The lateral fields are not taken from the operand; the constructor
            // fills them from GlobalParams.
            return new ShotDifficulty
            {
                _fMaxInputNearFarCleanShot   = difficulty._fMaxInputNearFarCleanShot * fModulate,
                _fMaxInputNearFarRimSuccess  = difficulty._fMaxInputNearFarRimSuccess * fModulate,
                _fMinInputNearRimMiss        = difficulty._fMinInputNearRimMiss * fModulate,
                _fMinInputNearAirball        = difficulty._fMinInputNearAirball * fModulate,
                _fMaxInputFarBoardSuccess    = difficulty._fMaxInputFarBoardSuccess * fModulate,
                _fMaxInputFarBoardRimSuccess = difficulty._fMaxInputFarBoardRimSuccess * fModulate,
                _fMaxInputFarBoardRimMiss    = difficulty._fMaxInputFarBoardRimMiss * fModulate,
                _fMaxInputFarBoard           = difficulty._fMaxInputFarBoard * fModulate,
                _fMaxInputFarAirball         = difficulty._fMaxInputFarAirball * fModulate
            };
        }
    }
}
