using System;

namespace SupportLib
{
    /// <summary>
    /// Описание оборудования.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Id = {Id}, Name = {Name}, IsActivated = {IsActivated}")]
    public class HardwareDescription : IEquatable<HardwareDescription>
    {
        /// <summary>
        /// Идентификатор оборудования.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Имя оборудования.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Дата загрузки оборудования.
        /// </summary>
        public DateTime UsageDate { get; set; }
        /// <summary>
        /// Активирована ли лицензия на этом оборудовании.
        /// </summary>
        public bool IsActivated { get; set; }
        /// <summary>
        /// Строка, содержащая бинарный файл оборудования в Base64.
        /// </summary>
        public string Base64FileContent { get; set; }
        /// <summary>
        /// Two descriptions are equal only when their Id matches; name, date, activation state and
        /// file content are ignored, so a refreshed copy of the same entry still compares equal.
        /// </summary>
        public bool Equals(HardwareDescription other)
        {
            return other != null && Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HardwareDescription);
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }

        /// <summary>
        /// Информация об оборудовании.
        /// </summary>
        public override string ToString()
        {
            // A missing name prints as empty text; the activation flag is always shown.
            return ("Оборудование: {0}, Активировано: {1}").FormatWith(Name ?? "", IsActivated);
        }
    }
}
