/*
 * Base class for scene controllers that turns API, asset-bundle and async results into a pass/fail
 * bool and sends each failure to an error box that the subclass must draw. Every check first
 * treats a null result as a fatal "failed_to_get_data" error, which is logged and shown. A failed
 * non-null result goes to the matching abstract ShowErrorMessageBox overload. The startup variants
 * differ only in raising Interruption errors to Fatal. A false return means a box is already
 * showing, so callers just stop.
 */
using UnityEngine;
using App;
using App.Data;
using App.Model;

namespace App.Controller
{
  public abstract class Controller<T> : MonoBehaviour where T : UnityEngine.MonoBehaviour
  {
    /// <summary>
    /// Gives the T instance through SingletonHelper rather than through this object.
    /// </summary>
    public static T Instance
    {
      get { return SingletonHelper<T>.GetInstance(false, false); }
    }
    
    /// <summary>
    /// Null means no response arrived, so it is shown as fatal; a non-null failed response is shown
    /// with its own message and handle type by the subclass.
    /// </summary>
    protected bool ValidateResponse(APIResponse apiResult)
    {
      if (apiResult == null)
      {
        Debug.LogError("ValidateResponse: failed_to_get_data");
        ShowErrorMessageBox(Localization.Get("failed_to_get_data"), ErrorHandleType.Fatal);
        return false;
      }
      
      if (!apiResult.Success)
      {
        ShowErrorMessageBox(apiResult);
        return false;
      }
      
      return true;
    }
    
    /// <summary>
    /// Only a null model counts as failure, so a non-null result passes even when apiResult reports
    /// failure. With a null model, the API's own error is shown when it exists and failed;
    /// otherwise the generic fatal message is shown.
    /// </summary>
    protected bool ValidateResponse(AppModel result, APIResponse apiResult)
    {
      if (result == null)
      {
        if (apiResult != null && !apiResult.Success)
        {
          ShowErrorMessageBox(apiResult);
        }
        else
        {
          Debug.LogError("ValidateResponse: failed_to_get_data");
          ShowErrorMessageBox(Localization.Get("failed_to_get_data"), ErrorHandleType.Fatal);
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// Asset-bundle results report failure through errorCode rather than a Success flag; any code
    /// other than NoError is handed to the subclass with the result's own errorType.
    /// </summary>
    protected bool ValidateResponse(AssetBundleLoader.Result result)
    {
      if (result == null)
      {
        Debug.LogError("ValidateResponse: failed_to_get_data");
        ShowErrorMessageBox(Localization.Get("failed_to_get_data"), ErrorHandleType.Fatal);
        return false;
      }

      if (result.errorCode != ErrorCode.NoError)
      {
        ShowErrorMessageBox(result);
        return false;
      }

      return true;
    }

    protected bool ValidateResponse(AsyncResult result)
    {
      if (result == null)
      {
        Debug.LogError("ValidateResponse: failed_to_get_data");
        ShowErrorMessageBox(Localization.Get("failed_to_get_data"), ErrorHandleType.Fatal);
        return false;
      }

      if (!result.Success)
      {
        ShowErrorMessageBox(result);
        return false;
      }

      return true;
    }
    
    /// <summary>
    /// Validate APIResponse in startup.
    /// </summary>
    protected bool ValidateResponseWhileStartup(APIResponse apiResult)
    {
      if (apiResult == null)
      {
        Debug.LogError("ValidateResponseWhileStartup: failed_to_get_data");
        ShowErrorMessageBox(Localization.Get("failed_to_get_data"), ErrorHandleType.Fatal);
        return false;
      }
      
      if (!apiResult.Success)
      {
        // Interruption errors are raised to Fatal here, while other types keep their own handling;
        // for example, an Interruption response reaches the two-argument overload with Fatal.
        if (apiResult.ErrorHandleType == ErrorHandleType.Interruption)
        {
          ShowErrorMessageBox(apiResult, ErrorHandleType.Fatal);
        }
        else
        {
          ShowErrorMessageBox(apiResult);
        }
        return false;
      }
      
      return true;
    }
    
    /// <summary>
    /// Validate AssetBundleLoader's Result in startup.
    /// </summary>
    protected bool ValidateResponseWhileStartup(AssetBundleLoader.Result result)
    {
      if (result == null)
      {
        Debug.LogError("ValidateResponseWhileStartup: failed_to_get_data");
        ShowErrorMessageBox(Localization.Get("failed_to_get_data"), ErrorHandleType.Fatal);
        return false;
      }
      
      if (result.errorCode != ErrorCode.NoError)
      {
        // Same escalation as for API responses, but keyed on the result's errorType field.
        if (result.errorType == ErrorHandleType.Interruption)
        {
          ShowErrorMessageBox(result, ErrorHandleType.Fatal);
        }
        else
        {
          ShowErrorMessageBox(result);
        }
        return false;
      }
      
      return true;
    }
    
    /// <summary>
    /// Validate AsyncResult in startup.
    /// </summary>
    protected bool ValidateResponseWhileStartup(AsyncResult result)
    {
      if (result == null)
      {
        Debug.LogError("ValidateResponseWhileStartup: failed_to_get_data");
        ShowErrorMessageBox(Localization.Get("failed_to_get_data"), ErrorHandleType.Fatal);
        return false;
      }
      
      if (!result.Success)
      {
        if (result.ErrorHandleType == ErrorHandleType.Interruption)
        {
          ShowErrorMessageBox(result, ErrorHandleType.Fatal);
        }
        else
        {
          ShowErrorMessageBox(result);
        }
        return false;
      }
      
      return true;
    }

    /// <summary>
    /// Loads the currently loaded level index again, so the scene starts over.
    /// </summary>
    protected void ReloadScene()
    {
      Application.LoadLevel(Application.loadedLevel);
    }
    
    /// <summary>
    /// Subclasses supply every overload; the ones taking an ErrorHandleType let the caller override
    /// the result's own type, as the startup checks do with Fatal.
    /// </summary>
    protected abstract void ShowErrorMessageBox(string message, ErrorHandleType errorHandleType);
        
    protected abstract void ShowErrorMessageBox(APIResponse response);
    
    protected abstract void ShowErrorMessageBox(AssetBundleLoader.Result result);
    
    protected abstract void ShowErrorMessageBox(AsyncResult result);
    
    protected abstract void ShowErrorMessageBox(APIResponse response, ErrorHandleType errorHandleType);
    
    protected abstract void ShowErrorMessageBox(AssetBundleLoader.Result result, ErrorHandleType errorHandleType);
    
    protected abstract void ShowErrorMessageBox(AsyncResult result, ErrorHandleType errorHandleType);
  }
}
