using System;

namespace SupportLib.SaleOperations
{
    /// <summary>
    /// Операция: "Добавить оборудоание".
    /// </summary>
    public class AddHardwareSaleOperation : ISaleOperation
    {
        /// <summary>
        /// Created once and kept for the operation's lifetime, so later operations can hold this
        /// same object before Do runs and see the hardware once it is added.
        /// </summary>
        private readonly ResultValue<HardwareDescription> _addedHardware;

        public AddHardwareSaleOperation()
        {
            _addedHardware = new ResultValue<HardwareDescription>();
        }

        /// <summary>
        /// Пользователь, на чье имя работает скрипт.
        /// </summary>
        public User User { get; set; }
        /// <summary>
        /// Информация для доступа в пользовательскую часть сервера и открытия ссылки на страницу с информацией по заказу.
        /// </summary>
        public SaleDescription Sale { get; set; }
        /// <summary>
        /// Строка, содержащая бинарный файл оборудования в Base64.
        /// Должна содержать только этот файл и ничего больше.
        /// </summary>
        public string Base64HardwareFile { get; set; }
        /// <summary>
        /// Имя компьютера.
        /// По умолчанию можно получать при помощи Environment.MachineName.
        /// </summary>
        public string ComputerName { get; set; }

        /// <summary>
        /// Параметр для получения добавленного оборудования.
        /// </summary>
        public ResultValue<HardwareDescription> AddedHardware { get { return _addedHardware; } }

        /// <summary>
        /// Стоимость операции.
        /// </summary>
        public int Cost { get { return 50; } }

        /// <summary>
        /// Код ошибки.
        /// </summary>
        public ErrCode ErrorCode { get; private set; }

        /// <summary>
        /// Действие операции.
        /// </summary>
        /// <returns>Возвращает успешность выполнения действия.</returns>
        public bool Do()
        {
            ErrCode err;
            // Base64HardwareFile must hold only the encoded hardware file; ComputerName becomes
            // the entry's name.
            _addedHardware.Value = UserAreaFunctions.Instance.AddHardware(User.Login, User.PasswordHash, Sale, Base64HardwareFile, ComputerName, out err);
            // Stored even on failure, so the caller can tell why no hardware was returned.
            ErrorCode = err;
            // Success is judged only by whether a hardware entry came back, not by the error code.
            return AddedHardware.Value != null;
        }

        /// <summary>
        /// Информация об операции.
        /// </summary>
        public override string ToString()
        {
            // A missing computer name prints as empty text rather than failing.
            return ("Добавить оборудование, {0}").FormatWith(ComputerName ?? "");
        }
    }
}
