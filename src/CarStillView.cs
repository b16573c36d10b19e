/*
 * Shows the model matching a car type and fits the BoxCollider to it. Awake subscribes to
 * CarStill's change event, so ChangeModelCar calls made before Awake are not seen. Only one model
 * is active at a time, tracked by _currentCarActive, which must start as the model already active
 * in the scene. The bus gets a taller, longer collider, and every other type gets the normal-car
 * box.
 */
using UnityEngine;

[RequireComponent(typeof(CarStill), typeof(BoxCollider))]
public class CarStillView : MonoBehaviour
{
    [SerializeField] GameObject _blueCar;
    [SerializeField] GameObject _redCar;
    [SerializeField] GameObject _whiteCar;
    [SerializeField] GameObject _greyCar;
    [SerializeField] GameObject _blackCar;
    [SerializeField] GameObject _bus;
    [SerializeField] GameObject _taxi;

    [Space(5)]
    [SerializeField] GameObject _currentCarActive;

    /// <summary>
    /// Both boxes share x center and width. The bus box is 3.98 high and 10.17 long against 2.58
    /// and 5.04 for cars, and its center moves up and forward to match.
    /// </summary>
    readonly Vector3 _centerColliderNormalCar = new Vector3(0.3815252f, 1.600149f, 1.377407f);
    readonly Vector3 _sizeColliderNormalCar = new Vector3(3.203464f, 2.575976f, 5.04072f);
    readonly Vector3 _centerCollideBus = new Vector3(0.3815252f, 2.08f, 3.91f);
    readonly Vector3 _sizeColliderBus = new Vector3(3.203464f, 3.98f, 10.17f);

    private BoxCollider _boxCollider;

    private CarStill _main;
    
    
    
    public void Awake() {
        _main = GetComponent<CarStill>();
        _boxCollider = GetComponent<BoxCollider>();
        _main.OnChangeModelTypeCar += SetModelCar;
    }

    private void SetModelCar(Car.TypeCar typeCar)
    {
        GameObject currentModelShow;
        switch (typeCar)
        {
            case Car.TypeCar.BLUE:
                currentModelShow = _blueCar;
                break;
            case Car.TypeCar.RED:
                currentModelShow = _redCar;
                break;
            case Car.TypeCar.WHITE:
                currentModelShow = _whiteCar;
                break;
            case Car.TypeCar.GREY:
                currentModelShow = _greyCar;
                break;
            case Car.TypeCar.BLACK:
                currentModelShow = _blackCar;
                break;
            case Car.TypeCar.BUS:
                currentModelShow = _bus;
                break;
            case Car.TypeCar.TAXI:
                currentModelShow = _taxi;
                break;
            default:
                // An unmatched type is logged as an error.
                Debug.LogError("Not found model car from type : " + typeCar);
                currentModelShow = null;
                break;
        }

        // The models are toggled only when the type actually changes, so repeated calls with the
        // same type leave the active model alone.
        if (currentModelShow != _currentCarActive)
        {
            _currentCarActive.SetActive(false);
            currentModelShow.SetActive(true);
            _currentCarActive = currentModelShow;
        }

        // The collider is chosen from the type alone and reapplied on every call, whether or not
        // the model changed.
        if (typeCar == Car.TypeCar.BUS)
        {
            _boxCollider.center = _centerCollideBus;
            _boxCollider.size = _sizeColliderBus;
        }
        else
        {
            _boxCollider.center = _centerColliderNormalCar;
            _boxCollider.size = _sizeColliderNormalCar;
        }
    }

}
