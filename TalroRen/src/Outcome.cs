/*
 * Result types that hold either a success or an error, tagged by an OutcomeEvents value that the
 * constructor sets and that can only be read afterwards. The two-parameter form also carries a
 * value of type T on success, and the one-parameter form carries only the error. Callers should
 * check Event first, since Element is the default of T after an error and Error is null after a
 * success.
 */
using System;


namespace TalroRen
{
    public class Outcome<T, E> where E : Exception
    {
        private OutcomeEvents _event;
        private T _element;
        private E _error;
        public Outcome(T element) 
        {
            _event = OutcomeEvents.success;
            _element = element;
        }
        public Outcome(E error) 
        {
            _event = OutcomeEvents.error;
            _error = error;
        }
        public OutcomeEvents Event
        {
            get
            {
                return _event;
            }
        }
        public T Element
        {
            get
            {
                return _element;
            }
        }
        public E Error
        {
            get
            {
                return _error;
            }
        }
    }

    public class Outcome<E> where E : Exception
    {
        private OutcomeEvents _event;
        private E _error;
        public Outcome()
        {
            _event = OutcomeEvents.success;
        }
        /// <summary>
        /// Passing a null error still marks the outcome as an error.
        /// </summary>
        public Outcome(E error)
        {
            _event = OutcomeEvents.error;
            _error = error;
        }
        public OutcomeEvents Event
        {
            get
            {
                return _event;
            }
        }
        public E Error
        {
            get
            {
                return _error;
            }
        }
    }
}
