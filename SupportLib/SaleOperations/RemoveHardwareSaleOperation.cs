namespace SupportLib.SaleOperations
{
    /// <summary>
    /// Операция: "Удалить оборудование".
    /// </summary>
    public class RemoveHardwareSaleOperation : ISaleOperation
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
        public int Cost { get { return 100; } }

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
            var result = UserAreaFunctions.Instance.RemoveHardware(User.Login, User.PasswordHash, Sale, HardwareValue.Value, out err);
            ErrorCode = err;
            return result;
        }

        /// <summary>
        /// Информация об операции.
        /// </summary>
        public override string ToString()
        {
            return ("Удалить оборудование, {0}").FormatWith(HardwareValue != null ? HardwareValue.ToString() : "");
        }
    }
}
