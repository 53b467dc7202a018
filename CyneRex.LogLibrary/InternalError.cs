using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using CyneRex.LogLibrary.Helpers;
using InternalErrorStruct = CyneRex.LogLibrary.InternalErrorStruct;

namespace CyneRex.LogLibrary
{
    /// <summary>
    /// Высокоуровневый интерфейс к внутренним ошибкам.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class InternalError
    {
        /// <summary>
        /// Через этот промежуток времени, записанные в очередь ошибки будут отбрасываться как устаревшие.//Time (hours) for ErrorManager
        /// </summary>
        private static TimeSpan _liveTime = new TimeSpan(0, 2, 0, 0);

        /// <summary>
        /// Задает максимальное количество записей об ошибках для одного Guid//Max Count for Gui
        /// </summary>
        private static int _maxCountForGuid = 300;

        private static readonly Dictionary<Guid, List<InternalErrorStruct>> QueueOfInternalError = new Dictionary<Guid, List<InternalErrorStruct>>();

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// maxTime is a number of hours, so Init(2, 300) restores the defaults. Only records put
        /// after this call get the new lifetime.
        /// </summary>
        public static void Init(int maxTime, int maxCount)
        {
            _liveTime = new TimeSpan(0, maxTime, 0, 0);
            _maxCountForGuid = maxCount;
        }

        public static event Action<InternalErrorStruct> ErrorPutted;

        private static void OnErrorPutted(InternalErrorStruct obj)
        {
            var handler = ErrorPutted;
            if (handler != null) handler(obj);
        }
        
        public static void PutError(InternalErrorStruct.ErrorType errorClass, string errorWay, string errorMessage, string label="")
        {
            lock (QueueOfInternalError)
            {
                // This drops the label and files the record under Guid.Empty, which is the shared
                // bucket for records with no operation.
                PutError(errorClass, errorWay, errorMessage, Guid.Empty);
            }
        }
        /// <summary>
        /// Занести сообщение об ошибке/Push an error message. 
        /// </summary>
        /// <param name="errorClass">Класс ошибки: ошибка, предупреждение, информационное сообщение/ Type of error. </param>
        /// <param name="errorWay">Путь в операции, определяется методом вызова/Path to operation. You specify </param>
        /// <param name="errorMessage">Сообщение об ошибке/Error message</param>
        /// <param name="errorGuid">Привязка к конкретной операции/Binding to an operation.</param>
        public static void PutError(InternalErrorStruct.ErrorType errorClass, string errorWay, string errorMessage, Guid errorGuid)
        {            
            //ограничение наката
            
            if (errorWay.Length > 100000)
                errorWay = errorWay.Substring(0, 100000);
            if (errorMessage.Length > 100000)
                errorMessage = errorMessage.Substring(0, 100000);

            InternalErrorStruct newError = new InternalErrorStruct()
            {
                ErrorWay = errorWay,
                ErrorMessage = errorMessage,
                TypeOfError = errorClass,
                AssociatedGuid = errorGuid,
                LiveTime = DateTime.Now.Add(_liveTime)
            };

            switch (errorClass)
            {
                    case InternalErrorStruct.ErrorType.Error:
                    // Errors go to NLog at Warn level and every other type goes at Info. The text
                    // is written to NLog before it is queued.
                    Log.Warn("Ошибка в модуле \"{0}\" \r\n Сообщение: \"{1}\"", errorWay, errorMessage);
                    break;
                default:
                    Log.Info("Событие в модуле \"{0}\" \r\n Сообщение: \"{1}\"", errorWay, errorMessage);
                    break;
            }         
            
            lock (QueueOfInternalError)
            {
                //положить ошибку в внутреннюю очередь                
                if (!QueueOfInternalError.ContainsKey(newError.AssociatedGuid))
                {
                    // Each operation guid gets its own list, with room reserved for the cap plus
                    // ten.
                    QueueOfInternalError.Add(newError.AssociatedGuid, new List<InternalErrorStruct>(_maxCountForGuid+10));
                }

                List<InternalErrorStruct> prior_errors = QueueOfInternalError[newError.AssociatedGuid];

                // Expired records are removed only from the bucket being written to. Buckets that
                // get no new writes keep their stale records until they are cleared.
                ClearOldErrors(prior_errors);

                // When the bucket is full, the oldest entry is dropped so the count never goes
                // above _maxCountForGuid.
                if (prior_errors.Count >= _maxCountForGuid)
                {
                    prior_errors.RemoveAt(0);
                }

                prior_errors.Add(newError);
            }

            // The event fires outside the lock, so a handler can call back into this class without
            // blocking.
            OnErrorPutted(newError);
        }


        /// <summary>
        /// Получить все ошибки.
        /// </summary>
        /// <param name="guidsList">Список идентификаторов процессов/Operation identifications list.</param>
        public static List<InternalErrorStruct> GetErrors(IEnumerable<Guid> guidsList)
        {
            
            lock (QueueOfInternalError)
            {
   
                List<InternalErrorStruct> concreteErrorsList = new List<InternalErrorStruct>();

                // Guids that have no bucket are skipped. A guid listed twice adds its records
                // twice.
                foreach (Guid guid in guidsList.Where(QueueOfInternalError.ContainsKey)) //extracting errors by the guid from guidsList
                {
                    concreteErrorsList.AddRange(QueueOfInternalError[guid]);         
                }

                var comparer = new InternalErrorStructComparer();
                // Sorting by Id gives creation order across all the buckets. The returned list is
                // a new list, but the records in it are shared with the queue.
                concreteErrorsList.Sort(comparer);
                return concreteErrorsList;
            }

        }
        /// <summary>
        /// Получить ошибки по всем процессам/Get errors for all processes.  
        /// </summary>
        public static List<InternalErrorStruct> GetErrors()
        {

            lock (QueueOfInternalError)
            {

                List<InternalErrorStruct> concreteErrorsList = new List<InternalErrorStruct>();

                Dictionary<Guid, List<InternalErrorStruct>>.KeyCollection guids = QueueOfInternalError.Keys;

                foreach (Guid guid in guids)
                {
                    concreteErrorsList.AddRange(QueueOfInternalError[guid]);
                }

                var comparer = new InternalErrorStructComparer();
                concreteErrorsList.Sort(comparer);
                return concreteErrorsList;
            }

        }




        /// <summary>
        /// Очистка устаревших ошибок
        /// </summary>
        private static void ClearOldErrors(List<InternalErrorStruct> list)
        {
            try
            {
                int indx = list.Count - 1;
                var now = DateTime.Now;

                for (int i = indx; i >= 0; i--)
                {
                    if (list[i].LiveTime < now)//доступность записи истекла
                    {
                        list.RemoveAt(i);//Удаляем
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Очищает особые сообщения.
        /// </summary>
        /// <param name="guids">Идентификаторы сообщения/Ids of needed messages.</param>
        public static void ClearSpecialErrors(IEnumerable<long> guids)
        {
            lock (QueueOfInternalError)
            {                
                var errorGuids = QueueOfInternalError.Keys;

                foreach (var errorGuid in errorGuids)
                {                    
                    List<InternalErrorStruct> errors = QueueOfInternalError[errorGuid];

                    // ToList takes a copy first, so the removals below do not change the sequence
                    // while it is being enumerated.
                    var neededErrors = errors.Where(q => guids.Contains(q.Id)).ToList();
                    if(neededErrors.Any())
                        foreach (InternalErrorStruct error in neededErrors)
                        {
                            QueueOfInternalError[errorGuid].Remove(error);
                        }
                }
            }
        }

        /// <summary>
        /// Очистить очередь ошибок/Cleaning error queue.
        /// </summary>
        public static void ClearAllErrors()
        {
            lock (QueueOfInternalError)
            {
                QueueOfInternalError.Clear();            
            }
        }



    }
}
