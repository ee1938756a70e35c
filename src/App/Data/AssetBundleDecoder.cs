/*
 * Turns downloaded bytes into usable AssetBundles for three layouts: encrypted bundle bytes;
 * encrypted bytes of a wrapper bundle whose main TextAsset holds the real bundle; and a plain
 * outer bundle that carries such encrypted wrapper bytes. Each method returns null when decryption
 * or bundle creation yields null.
 */
using UnityEngine;

namespace App.Data
{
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
    /// The outer bundle's main asset must be a TextAsset; the bundle is unloaded in finally, so it
    /// is freed even when the cast or the decoding throws.
    /// </summary>
    public static AssetBundle DecodeOverEncryptedMultipleAssetBundle(byte[] bundleData)
    {
      AssetBundle encryptedAssetBundle = AssetBundle.CreateFromMemoryImmediate(bundleData);

      if (encryptedAssetBundle == null)
      {
        return null;
      }
      
      AssetBundle result;
      try
      {
        byte[] encryptedBundleBytes = ((TextAsset)encryptedAssetBundle.mainAsset).bytes;
        result = DecodeEncryptedMultipleAssetBundle(encryptedBundleBytes);
      }
      finally
      {
        encryptedAssetBundle.Unload(true);
      }

      return result;
    }
    
    public static AssetBundle DecodeEncryptedMultipleAssetBundle(byte[] encryptedbytes)
    {
      byte[] decryptedBundleBytes = Decryptor.Instance.Decrypt(encryptedbytes);

      if (decryptedBundleBytes == null)
      {
        return null;
      }
      
      // The decrypted bytes form a wrapper bundle whose main TextAsset bytes are the real bundle;
      // the wrapper is unloaded before the real bundle is created from those bytes.
      AssetBundle wrapperBundle = AssetBundle.CreateFromMemoryImmediate(decryptedBundleBytes);

      if (wrapperBundle == null)
      {
        return null;
      }
      
      byte[] mainBundleBytes;
      try
      {
        mainBundleBytes = ((TextAsset)wrapperBundle.mainAsset).bytes;
      }
      finally
      {
        wrapperBundle.Unload(true);
      }
      
      return AssetBundle.CreateFromMemoryImmediate(mainBundleBytes);
    }
  } // class AssetBundleDecoder
}
