using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Общие сведения об этой сборке предоставляются следующим набором
// атрибутов. Измените значения этих атрибутов, чтобы изменить сведения,
// связанные со сборкой.
[assembly: AssemblyTitle("ValdeTor")]
[assembly: AssemblyDescription("Designer for DalveZaGameToppers")]
[assembly: AssemblyProduct("ValdeTor")]
[assembly: AssemblyCulture("")]
[assembly: NeutralResourcesLanguage("en")]
// Установка значения false параметра ComVisible делает типы
// в этой сборке невидимыми для COM-компонентов. Если необходимо обратиться к типу в этой сборке черз
// COM, следует установить атрибут ComVisible этого типа в значение true.
[assembly: ComVisible(false)]

// Следующий GUID служит для идентификации библиотека типов, если этот проект будет видимым для COM-объектов
[assembly: Guid("3ba878aa-c176-404a-aa3a-f07cbea20e36")]

// Сведения о версии сборки состоят из следующих четырех значений:
//
//      Основной номер версии
//      Дополнительный номер версии 
//      Номер сборки
//      Редакция
//
[assembly: AssemblyVersion("1.0.0.80")]
[assembly: AssemblyFileVersion("1.0.0.80")]
