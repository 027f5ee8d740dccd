/*
 * Deserializes XElement data into typed objects with XmlSerializer: synchronously, as a Task, or
 * on a worker thread with the result delivered back through a coroutine. The static constructor
 * creates a hidden GameObject carrying a private MonoBehaviour so this static class can start
 * coroutines. Go polls the worker task's flags each frame and then calls the success or exception
 * handler.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace Prividex.Code.Common.Utils
{
    public static class XmlSerialization
    {
        private class ShmonoBehaviour : MonoBehaviour
        {
        }
        
        private static readonly ShmonoBehaviour monoBehaviour;
        static XmlSerialization()
        {
            // Runs on first use of the class, so that first use must happen on Unity's main
            // thread, where GameObjects can be created.
            var go = new GameObject { hideFlags = HideFlags.HideInHierarchy };
            monoBehaviour = go.AddComponent<ShmonoBehaviour>();
        }
        
        public static T Deserialize<T>( this XElement xElement )
        {            
            return (T)new XmlSerializer( typeof(T) ).Deserialize( xElement.CreateReader() );
        }

        public static Task<T> DeserializeAsync<T>( XElement xElement ) => Task.Run( () => Deserialize<T>( xElement ) );

        public static void DeserializeAsync<T>( this XElement element , Action<T> outputCallback , Action<Exception> exceptionHandler = null )
        {
            monoBehaviour.StartCoroutine( Go( element , outputCallback , exceptionHandler ) );
        }

        private static IEnumerator Go<T>( XElement xElement , Action<T> successHandler , Action<Exception> exceptionHandler )
        {
            var isDone = false;
            var isError = false;
            Exception exception = null;
            T result = default;
            
            // The continuation writes the captured locals on a pool thread; the coroutine reads
            // them only after isDone is set.
            Task.Run(() => Deserialize<T>(xElement)).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    // A faulted task's Exception is an AggregateException wrapping what
                    // XmlSerializer threw.
                    exception = task.Exception;
                    isError = true;
                }
                else
                {
                    result = task.Result;
                }
                isDone = true;
            } );
            while( !isDone )
            {
                yield return null;
            }

            if( isError )
            {
                if( exceptionHandler != null )
                {
                    exceptionHandler( exception );
                }
                else
                {
                    // Thrown inside the coroutine, so it does not reach the caller of
                    // DeserializeAsync.
                    throw new Exception( $"Could not parse data as XML, sorry. Exception message: {exception}\n\r" +
                                         $"Data text:\n\r{xElement}" );
                }
            }
            else
            {
                successHandler?.Invoke( result );
            }
        }
    }
}
