using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// ВСЯ информация об общей сборке управляется следующим 
// набором атрибутов. Измените значения этих атрибутов, чтобы изменить сведения,
// связанные со сборкой.

[assembly: AssemblyTitle("ShootoutPlugin")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("ShootoutPlugin")]
[assembly: AssemblyCopyright("Copyright ©  2016")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Параметр ComVisible со значением FALSE делает типы в сборке невидимыми 
// для COM-компонентов. Если необходимо обратиться к типу в этой сборке через 
// COM, задайте атрибуту ComVisible значение TRUE для этого типа.

[assembly: ComVisible(false)]

// Следующий GUID определяется для идентификации typelib, если этот проект будет видимым для COM
[assembly: Guid("72a38493-b5f8-4855-b037-257263eb553d")]

// Сведения о версии сборки состоят из приведенных ниже четырех значений:
//
//      Версия_основного_выпуска
//      Версия_дополнительного_выпуска 
//      Номер_сборки
//      Редакция
//
[assembly: AssemblyVersion("1.1.2.6")]
[assembly: AssemblyFileVersion("1.1.2.6")]
