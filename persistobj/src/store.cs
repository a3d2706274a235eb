using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;

namespace persistobj {
  /// <summary>
  /// A generic storage class
  /// </summary>
  /// <typeparam name="T">The type of object you wish to serialize/deserialize</typeparam>
  public static class store<T> {
    /// <summary>
    /// Lets a restore rebuild only T and the plain values its fields hold, so a data file cannot
    /// make the formatter create any other type.
    /// </summary>
    private class TypeBinder : SerializationBinder {
      public override Type BindToType(string assemblyName, string typeName) {
        Type t = Type.GetType(typeName + ", " + assemblyName);
        if (t == typeof(T) || (t != null && (t.IsPrimitive || t == typeof(string))))
          return t;
        throw new SerializationException("The data file holds a " + typeName + ", not a " + typeof(T).FullName);
      }
    }
    /// <summary>
    /// <para>Serializes an object into binary and writes it to a file.</para>
    /// <para>(This will overwrite your file if it already exists.)</para>
    /// </summary>
    /// <param name="obj">The object you want to store.</param>
    /// <param name="dataFile">The file you want it stored to.</param>
    public static void BinSaveObj(T obj, string dataFile) {
      using (FileStream fs = File.Create(dataFile)) {
        BinaryFormatter b = new BinaryFormatter();
        b.Serialize(fs, obj);
      }
    }
    /// <summary>
    /// <para>Deserializes an object from binary.</para>
    /// </summary>
    /// <param name="dataFile">The file you want the object from.</param>
    public static T BinRestoreObj(string dataFile) {
      using (FileStream fs = File.OpenRead(dataFile)) {
        BinaryFormatter b = new BinaryFormatter();
        b.Binder = new TypeBinder();
        return (T)b.Deserialize(fs);
      }
    }
    /// <summary>
    /// <para>Serializes an object into Soap and writes it to a file.</para>
    /// <para>(This will overwrite your file if it already exists.)</para>
    /// </summary>
    /// <param name="obj">The object you want to store.</param>
    /// <param name="dataFile">The file you want it stored to.</param>
    public static void SoapSaveObj(T obj, string dataFile) {
      using (FileStream fs = File.Create(dataFile)) {
        SoapFormatter b = new SoapFormatter();
        b.Serialize(fs, obj);
      }
    }
    /// <summary>
    /// <para>Deserializes an object from Soap.</para>
    /// </summary>
    /// <param name="dataFile">The file you want the object from.</param>
    public static T SoapRestoreObj(string dataFile) {
      using (FileStream fs = File.OpenRead(dataFile)) {
        SoapFormatter b = new SoapFormatter();
        b.Binder = new TypeBinder();
        return (T)b.Deserialize(fs);
      }
    }
  }
}
