using UnityEngine;

namespace App.Data
{
  /// <summary>
  /// Turns downloaded bytes into a loaded AssetBundle; every method returns null when a stage
  /// fails.
  /// </summary>
  public static class AssetBundleDecoder
  {

    public static AssetBundle DecodeEncryptedAssetBundle(byte[] bundleData)
    {
      byte[] decryptData = Decryptor.Instance.Decrypt(bundleData);

      if (decryptData == null)
      {
        return null;
      }
      
      return AssetBundle.CreateFromMemoryImmediate(decryptData);
    }
    
    /// <summary>
    /// The outer bundle is plain and holds the encrypted inner pack as its main TextAsset; its
    /// bytes are read before the outer bundle is unloaded.
    /// </summary>
    public static AssetBundle DecodeOverEncryptedMultipleAssetBundle(byte[] bundleData)
    {
      AssetBundle encryptedAssetBundle = AssetBundle.CreateFromMemoryImmediate(bundleData);

      if (encryptedAssetBundle == null)
      {
        return null;
      }
      
      byte[] decreptedBundleBytes = ((TextAsset)encryptedAssetBundle.mainAsset).bytes;
      AssetBundle result = DecodeEncryptedMultipleAssetBundle(decreptedBundleBytes);
      encryptedAssetBundle.Unload(true);

      return result;
    }
    
    /// <summary>
    /// After decryption the bytes are a wrapper bundle whose main TextAsset holds the real bundle,
    /// so two CreateFromMemoryImmediate calls are needed.
    /// </summary>
    public static AssetBundle DecodeEncryptedMultipleAssetBundle(byte[] encryptedbytes)
    {
      byte[] decreptedBundleBytes = Decryptor.Instance.Decrypt(encryptedbytes);
      
      AssetBundle encryptedAssetBundle = AssetBundle.CreateFromMemoryImmediate(decreptedBundleBytes);

      if (encryptedAssetBundle == null)
      {
        return null;
      }
      
      byte[] mainBundleBytes = ((TextAsset)encryptedAssetBundle.mainAsset).bytes;
      
      // The wrapper is unloaded before the inner bundle is created, once its bytes have been
      // copied out.
      encryptedAssetBundle.Unload(true);
      
      return AssetBundle.CreateFromMemoryImmediate(mainBundleBytes);
    }
  } // class AssetBundleDecoder
}
