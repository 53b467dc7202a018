namespace SupportLib.SaleOperations
{
    /// <summary>
    /// Операция: "Деактивировать оборудование".
    /// </summary>
    public class DeactivateHardwareSaleOperation : ISaleOperation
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
            // Same call as activation but with false, which switches the licence off;
            // HardwareValue must be set and filled before Do runs.
            var result = UserAreaFunctions.Instance.SetHardwareActivateStatus(this.User.Login, this.User.PasswordHash, Sale, HardwareValue.Value, false, out err);
            // Kept even when the call fails, so the caller can read the reason.
            ErrorCode = err;
            return result;
        }

        /// <summary>
        /// Информация об операции.
        /// </summary>
        public override string ToString()
        {
            // An unset HardwareValue gives an empty description, so the operation can be listed
            // before its hardware is known.
            return ("Деактивировать оборудование, {0}").FormatWith(HardwareValue != null ? HardwareValue.ToString() : "");
        }
    }
}
