/*
 * Measures the frame count over a ten-second window once CheckQuaility is called. Below 550 frames
 * (an average of 55 per second), it lowers the quality level and starts another window. At level 0
 * it switches obstacles to low-poly mode instead and sets a static flag that stops any further
 * check by any instance.
 */
using UnityEngine;

public class Optimizer : MonoBehaviour {
    const int _targetFrameRate = 55;
    bool _needCheck = false;
    static bool _decreaseQuality = false;
    float _sec = 0f;
    int _frame = 0;
    readonly float _secTime = 10;

    void Update() {
        if (_needCheck) {
            _sec -= Time.deltaTime;
            _frame++;

            if (_sec <= 0) {
                _needCheck = false;

                if (_frame < _targetFrameRate * _secTime) {
                    if(QualitySettings.GetQualityLevel() == 0) {
                        ObstacleListManager.lowPolyMode = true;
                        _decreaseQuality = true;
                    }

                    else {
                        QualitySettings.DecreaseLevel(false);
                        CheckQuaility();
                    }
                }
            }
        }
    }

    public void CheckQuaility() {
        if (!_decreaseQuality) {
            _sec = _secTime;
            _frame = 0;
            _needCheck = true;
        }
    }
}
