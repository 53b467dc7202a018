using System;
using System.Collections.Generic;

namespace SupportLib
{
    /// <summary>
    /// Описание продажи.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Id = {Id}, ProductPackName = {ProductPackName}")]
    public class SaleDescription
    {
        private readonly List<HardwareDescription> _hardwareList = new List<HardwareDescription>();

        /// <summary>
        /// Идентификатор продажи.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Имя пакета продукта.
        /// </summary>
        public string ProductPackName { get; set; }
        /// <summary>
        /// Дата продажи.
        /// </summary>
        public DateTime SaleDate { get; set; }
        /// <summary>
        /// Сколько оборудования можно зарегистрировать на продажу.
        /// </summary>
        public int HardwareLimit { get; set; }
        /// <summary>
        /// Сколько оборудования можно активировать одновременно.
        /// </summary>
        public int ActivatedLimit { get; set; }
        /// <summary>
        /// Сколько удалений оборудования осталось.
        /// </summary>
        public int CountOfAvailableRemovals { get; set; }
        /// <summary>
        /// Зарегистрированное оборудование.
        /// </summary>
        public List<HardwareDescription> HardwareList { get { return _hardwareList; } }
    }
}
