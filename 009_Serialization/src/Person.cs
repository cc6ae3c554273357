/*
 * Round-trips a Person through BinaryFormatter: serializes it to memory, prints the bytes as
 * hyphenated hex and as Base64, then deserializes a copy from those bytes and prints its name.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Serialization
{
    /// <summary>
    /// BinaryFormatter requires this attribute; without it Serialize throws a
    /// SerializationException.
    /// </summary>
    [Serializable]
    public class Person
    {
        public int Age { get; private set; }
        public string Name { get; private set; }

        public Person(string name, int age)
        {
            Name = name;
            Age = age;
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            Person alice = new Person("alice", 20);
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, alice);
            byte[] byteArray = stream.ToArray();
            Console.WriteLine(BitConverter.ToString(byteArray));
            Console.WriteLine();
            string base64Str = Convert.ToBase64String(byteArray);
            Console.WriteLine(base64Str);
            Console.WriteLine();
            // A fresh stream over the bytes starts at position zero, whereas the first stream sits
            // at its end after Serialize.
            MemoryStream stream2 = new MemoryStream(byteArray);
            Person aliceBack = formatter.Deserialize(stream2) as Person;
            Console.WriteLine(aliceBack.Name);
        }
    }
}
