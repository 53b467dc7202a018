/*
 * Defines service error codes, numbered in steps of ten from None (zero). Each code carries a
 * Russian Description attribute. The file also defines an interface language enum.
 */
using System.ComponentModel;

namespace SupportLib
{
	public enum ErrCode
	{
		[Description("Успех")]
		None = 0,
		[Description("Неизвестная ошибка")]
		UnknownError = 10,
		[Description("Внутренняя ошибка сервера")]
		InternalServiceError = 20,
		[Description("Ошибка запроса к серверу")]
		ErrorRequest = 30,
		[Description("Неверный формат ответа")]
		ErrorResponseFormat = 40,
		[Description("Не указан адрес электронной почты")]
		NoSuchEmail = 50,
		[Description("Неверное имя пользователя или пароль")]
		NoSuchUser = 60,
		[Description("Устанавливаемый продукт не куплен")]
		NoSuchProduct = 70,
		[Description("Установка на виртуальные машины запрещена")]
		ThisHardwareIsVirtualPc = 80,
		[Description("Невозможно удалить оборудование")]
		CanNotDeleteHardware = 90,
		[Description("Не удалось получить информацию об оборудовании")]
		GetHardwareError = 100,
		[Description("Нет возможности активировать текущее оборудование")]
		CannotActivateThisHardware = 110,
		[Description("Срок использования демо-версии истек")]
		DemoExpired = 120,
		[Description("Такой пользователь уже существует")]
		UserAlreadyExists = 130,
		/// <summary>
		/// Unlike the other values, this Description starts with the member name and puts the
		/// Russian text in brackets.
		/// </summary>
		[Description("NoSuchHardwareForThisSale (Для данной продажи отсутствует оборудование. Необходима переустановка.)")]
		NoSuchHardwareForThisSale = 140,
		[Description("Не удалось получить корректные сведения об оборудовании")]
		InvalidHardwareFile = 150
	}

	/// <summary>
	/// None is zero, so it is the default value and is separate from every concrete language.
	/// </summary>
	public enum LocalizationType
	{
		None = 0,
		Ru = 1,
		En = 2,
		Cn = 3
	}
}
