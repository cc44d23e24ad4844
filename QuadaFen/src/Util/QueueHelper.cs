using System.Collections.Generic;
using Newtonsoft.Json;
using QuadaFen.Models;
using Xamarin.Essentials;

namespace QuadaFen.Util
{
    /// <summary>
    /// First-in first-out queue of the operations made in offline mode, kept in Preferences under
    /// "OperationQueue" so it survives a restart; AuthService removes the key when the account is
    /// reset.
    /// </summary>
    public static class QueueHelper
    {
        private const string Key = "OperationQueue";

        private static List<Operation> Load()
        {
            return JsonConvert.DeserializeObject<List<Operation>>(Preferences.Get(Key, "[]"));
        }

        private static void Save(List<Operation> operations)
        {
            Preferences.Set(Key, JsonConvert.SerializeObject(operations));
        }

        public static int Count()
        {
            return Load().Count;
        }

        public static bool IsEmpty()
        {
            return Count() == 0;
        }

        public static void Enqueue(Operation operation)
        {
            var operations = Load();
            operations.Add(operation);
            Save(operations);
        }

        /// <summary>
        /// Takes the oldest operation off the queue; the queue must not be empty.
        /// </summary>
        public static Operation Dequeue()
        {
            var operations = Load();
            var operation = operations[0];
            operations.RemoveAt(0);
            Save(operations);
            return operation;
        }
    }
}
