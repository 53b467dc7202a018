namespace SupportLib.SaleOperations
{
    /// <summary>
    /// Операция: "Активировать оборудование".
    /// </summary>
    public class ActivateHardwareSaleOperation : ISaleOperation
    {
        /// <summary>
        /// Пользователь, на чье имя работает скрипт.
        /// </summary>
        public User User { get; set; }
        /// <summary>
        /// Информация для доступа в пользовательскую часть сервера и открытия ссылки на страницу с информацией по заказу.
        /// </summary>
        public SaleDescription Sale { get; set; }
        /// <summary>
        /// Информация по оборудованию.
        /// </summary>
        public ResultValue<HardwareDescription> HardwareValue { get; set; }

        /// <summary>
        /// Стоимость операции.
        /// </summary>
        public int Cost { get { return 10; } }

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
            // HardwareValue is read at execution time, so it can be the AddedHardware of an
            // earlier add operation that is filled only when that one runs; User and HardwareValue
            // must be set by then. Passing true switches the licence on.
            var result = UserAreaFunctions.Instance.SetHardwareActivateStatus(User.Login, User.PasswordHash, Sale, HardwareValue.Value, true, out err);
            // The error code is stored whether or not the call succeeded, so callers can read it
            // after a false result.
            ErrorCode = err;
            return result;
        }

        /// <summary>
        /// Информация об операции.
        /// </summary>
        public override string ToString()
        {
            // HardwareValue may still be unset when the operation is listed, so a null value gives
            // an empty description instead of failing.
            return string.Format("Активировать оборудование, \"{0}\"", HardwareValue != null ? HardwareValue.ToString() : "");
        }
    }
}
