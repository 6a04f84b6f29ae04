using Autodesk.Revit.DB;
using ZalroZa.Exceptions;
using System;
using System.Globalization;
using System.Text;
using ZalroZa.Library.Errors;
using ZalroZa.Resources;

namespace ZalroZa.Parameters
{
    public class CloudParameter : ICloneable
    {
        /// <summary>
        /// Параметр в семействе
        /// </summary>
        protected FamilyParameter _FamilyParameter = null;
        /// <summary>
        /// Менеджер параметров семейства
        /// </summary>
        protected FamilyManager _FamilyManager = null;
        /// <summary>
        /// Параметр в Revit
        /// </summary>
        protected Parameter _Parameter = null;
        /// <summary>
        /// Имя параметра
        /// </summary>
        protected string _Name;
        /// <summary>
        /// Значение параметра
        /// </summary>
        protected CloudParameterValue _Value;
        /// <summary>
        /// Тип параметра
        /// </summary>
        protected CloudParameterTypes _ParameterType;
        /// <summary>
        /// Определение общего параметра
        /// </summary>
        protected Autodesk.Revit.DB.ExternalDefinition _Definition = null;
        /// <summary>
        /// Код параметра
        /// </summary>
        protected CloudParameters _Code;
        /// <summary>
        /// Группа параметров
        /// </summary>
        protected Autodesk.Revit.DB.ForgeTypeId _Group = GroupTypeId.Data;
        /// <summary>
        /// Экземпляр или тип параметра. True - экземпляр, False - тип
        /// </summary>
        protected bool _IsInstanceParam = true;
        /// <summary>
        /// Является ли числовым параметр формулой
        /// </summary>
        protected bool _IsFormula = false;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="name">Имя параметра</param>
        /// <param name="parameterType">Тип параметра</param>
        /// <param name="isFormula">Параметр является формулой</param>
        /// <param name="isInstanceParam">Параметр - экземпляр</param>
        public CloudParameter(string name, CloudParameterTypes parameterType, bool isFormula,
            bool isInstanceParam = true)
        {
            _Name = name;
            _ParameterType = parameterType;
            _IsFormula = isFormula;
            // The value starts at the default for the value type that the parameter type maps to,
            // and every typed Set afterwards must match that value type.
            _Value = CloudParameterUtils.GetDefaultParameterValueByValueType(CloudParameterUtils.ValueTypeByParameterType(parameterType));
            _IsInstanceParam = isInstanceParam;
        }

        /// <summary>
        /// Свойство - Имя параметра
        /// </summary>
        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// Свойство - Значение
        /// </summary>
        public CloudParameterValue Value
        {
            get { return _Value; }
        }

        /// <summary>
        /// Свойство - Тип параметра
        /// </summary>
        public CloudParameterTypes ParameterType
        {
            get { return _ParameterType; }
        }

        /// <summary>
        /// Свойство - Определение общего параметра
        /// </summary>
        public Autodesk.Revit.DB.ExternalDefinition Definition
        {
            get { return _Definition; }
        }

        /// <summary>
        /// Свойство - ГРуппа параметров
        /// </summary>
        public Autodesk.Revit.DB.ForgeTypeId Group
        {
            get { return _Group; }
        }

        /// <summary>
        /// Свойство - экземпляр или тип параметра?
        /// </summary>
        public bool IsInstanceParam
        {
            get { return _IsInstanceParam; }
        }

        /// <summary>
        /// Свойство - код параметра
        /// </summary>
        public CloudParameters Code
        {
            get { return _Code; }
        }

        /// <summary>
        /// Свойство - Является ли числовым параметр формулой
        /// </summary>
        public bool IsFormula
        {
            get { return _IsFormula; }
        }

        /// <summary>
        /// Функция - клонирование параметра
        /// </summary>
        /// <returns>Копия параметра</returns>
        public virtual object Clone()
        {
            // The clone keeps the instance/type kind and gets a fresh default value, as the
            // clones of the derived parameters do.
            return new CloudParameter(_Name, _ParameterType, _IsFormula, _IsInstanceParam);
        }

        /// <summary>
        /// Функция - Перегрузка ToString()
        /// </summary>
        /// <returns>Имя параметра</returns>
        public override string ToString()
        {
            return _Name;
        }

        /// <summary>
        /// Функция - Получение внутренних единиц измерения Revit для типа параметра
        /// </summary>
        /// <returns></returns>
        public Autodesk.Revit.DB.ForgeTypeId GetRevitType()
        {
            return CloudParameterUtils.RevitInternalUnitsByParameterType(_ParameterType);
        }

        /// <summary>
        /// Функция - Конвертация значения параметра в другие единицы измерения
        /// </summary>
        /// <param name="requiredUnits">требуемые ед. измерения</param>
        /// <returns>Значение, конвертированное в требуемые ед. измерения</returns>
        public double ConvertValueTo(Autodesk.Revit.DB.ForgeTypeId requiredUnits)
        {
            if (_Value.ValueType != CloudParameterValueTypes.DOUBLE)
                throw new System.Exception("Parameter value type is not double.");

            // The stored double is taken to be in the unit that the parameter type maps to; for
            // example, 3.0 stored for a length type converts from that unit into requiredUnits.
            return UnitUtils.Convert(_Value.AsDouble, GetRevitType(), requiredUnits);
        }

        /// <summary>
        /// Конвертация значения во внутренние единицы измерения Revit
        /// </summary>
        /// <returns></returns>
        public double ConvertDoubleValueToRevitInternalValue()
        {
            if (_Value.ValueType != CloudParameterValueTypes.DOUBLE)
                throw new System.Exception("Value type must be double.");

            Autodesk.Revit.DB.ForgeTypeId revitType = CloudParameterUtils.RevitInternalUnitsByParameterType(_ParameterType);

            // General-unit values are written unchanged, because there is nothing to convert for
            // unitless numbers.
            return revitType == UnitTypeId.General
                ? _Value.AsDouble
                : UnitUtils.ConvertToInternalUnits(_Value.AsDouble, revitType);
        }

        /// <summary>
        /// Конвертация из единиц измерения Revit в Single актуальных в talrato
        /// </summary>
        /// <returns></returns>
        public double ConvertRevitInternalValueToDoubleValue()
        {
            if (_Parameter==null)
                throw new System.Exception("No parameter to convert value.");
            return ConvertRevitInternalValueToDoubleValue(_Parameter);
        }

        /// <summary>
        /// Конвертация из единиц измерения Revit в Single актуальных в talrato
        /// </summary>
        /// <returns></returns>
        public double ConvertRevitInternalValueToDoubleValue(Autodesk.Revit.DB.Parameter parameter)
        {
            return ConvertRevitInternalValueToDoubleValue(parameter.AsDouble());
        }

        /// <summary>
        /// Конвертация из единиц измерения Revit в Single актуальных в talrato
        /// </summary>
        /// <returns></returns>
        public double ConvertRevitInternalValueToDoubleValue(double value)
        {
            Autodesk.Revit.DB.ForgeTypeId revitType = CloudParameterUtils.RevitInternalUnitsByParameterType(_ParameterType);
            // Reverse of the conversion to internal units: a General value passes through
            // unchanged and anything else leaves Revit internal units.
            return revitType == UnitTypeId.General
                ? value
                : UnitUtils.ConvertFromInternalUnits(value, revitType);
        }

        /// <summary>
        /// Задать значение параметра в семействе
        /// </summary>
        protected void UpdateRevitFamilyParameter()
        {
            if (_FamilyManager != null && _FamilyParameter != null)
            {
                // Formula parameters are written as a formula string, not as a value, and return
                // before the plain Set calls below.
                if (_IsFormula)
                {
                    string formula = "";
                    switch (_Value.ValueType)
                    {
                        case CloudParameterValueTypes.INT:
                            formula = _Value.AsInt.ToString(CultureInfo.InvariantCulture);
                            break;
                        case CloudParameterValueTypes.BOOL:
                            formula = _Value.AsBool ? "1" : "0";
                            break;
                        case CloudParameterValueTypes.DOUBLE:
                            // Uses the invariant culture, so the decimal separator is always a dot.
                            formula = _Value.AsDouble.ToString(CultureInfo.InvariantCulture);
                            break;
                        case CloudParameterValueTypes.TEXT:
                            formula = _Value.AsText;
                            break;
                    }

                    if (_Value.ValueType == CloudParameterValueTypes.TEXT)
                    {
                        // Text and Yes/No values are wrapped in an if expression with the same
                        // result in both branches; for example, "A" becomes if (1 = 1, "A", "A").
                        formula = $"if (1 = 1, \"{_Value.AsText}\", \"{_Value.AsText}\")";
                    }
                    else if (_Value.ValueType == CloudParameterValueTypes.BOOL)
                    {
                        // A Yes/No formula is written as a comparison, 1 = 1 for true and 1 = 0
                        // for false, instead of the 1 or 0 used for other types.
                        formula = _Value.AsBool ? "if (1 = 1, 1 = 1, 1 = 1)" : "if (1 = 0, 1 = 0, 1 = 0)";
                    }

                    _FamilyManager.SetFormula(_FamilyParameter, formula);
                    return;
                }

                switch (_Value.ValueType)
                {
                    case CloudParameterValueTypes.INT:
                        _FamilyManager.Set(_FamilyParameter, _Value.AsInt);
                        break;
                    case CloudParameterValueTypes.BOOL:
                        // Yes/No values are stored in Revit as integers, 1 or 0.
                        _FamilyManager.Set(_FamilyParameter, _Value.AsBool ? 1 : 0);
                        break;
                    case CloudParameterValueTypes.DOUBLE:
                        // Doubles are converted into Revit internal units before writing; storing
                        // the raw value would mix up the units.
                        _FamilyManager.Set(_FamilyParameter, ConvertDoubleValueToRevitInternalValue());
                        break;
                    case CloudParameterValueTypes.TEXT:
                        _FamilyManager.Set(_FamilyParameter, _Value.AsText);
                        break;
                }
            }
        }
        

        /// <summary>
        /// Задать значение параметра
        /// </summary>
        protected void UpdateRevitParameter()
        {
            if (_Parameter != null)
            {
                // A read-only parameter throws a known error; it is not skipped silently.
                if (_Parameter.IsReadOnly)
                {
                    throw new KnownErrorException($"Parameter \"{_Name}\" is readonly.", "");
                }

                switch (_Value.ValueType)
                {
                    case CloudParameterValueTypes.INT:
                        _Parameter.Set(_Value.AsInt);
                        break;
                    case CloudParameterValueTypes.BOOL:
                        _Parameter.Set(_Value.AsBool ? 1 : 0);
                        break;
                    case CloudParameterValueTypes.DOUBLE:
                        _Parameter.Set(ConvertDoubleValueToRevitInternalValue());
                        break;
                    case CloudParameterValueTypes.TEXT:
                        _Parameter.Set(_Value.AsText);
                        break;
                }
            }
        }

        /// <summary>
        /// Привязать параметр к менеджеру параметров семейства
        /// </summary>
        /// <param name="familyManager">Менеджер параметров для семейства</param>
        public void AttachToFamilyManager(Autodesk.Revit.DB.FamilyManager familyManager)
        {
            FamilyParameter faParam = null;

            if(_Definition != null)
            {
                // Looks up by shared definition first, then by name, so a family parameter that
                // shares the name but not the definition still gets picked up.
                faParam = familyManager.get_Parameter(_Definition);
            }

            if(faParam == null)
            {
                faParam = familyManager.get_Parameter(_Name);
            }
            
            if (faParam == null)
            {
                // Параметр в семействе не существует
                // Посмотреть его определение
                if (_Definition == null)
                {
                    throw new System.Exception(string.Format("No parameter definition for parameter \"{0}\".", _Name));
                }
                else
                {
                    // Определение параметра найдено, инициализируем в семействе
                    CloudSharedParameters.Instance.SetCloudSPFFile();
                    faParam = familyManager.AddParameter(_Definition, _Group, _IsInstanceParam);
                    CloudSharedParameters.Instance.SetUserSPFFile();
                }
            }

            AttachToFamilyParameter(familyManager, faParam);
        }

        /// <summary>
        /// Добавить параметр в семейство, если он не был добавлен и работать с семейством как с проектом
        /// </summary>
        /// <param name="familyManager">Менеджер параметров для семейства</param>
        public void AttachParameterIfNotExist(Autodesk.Revit.DB.FamilyManager familyManager)
        {
            FamilyParameter faParam = null;

            if (_Definition != null)
            {
                faParam = familyManager.get_Parameter(_Definition);
            }

            if (faParam == null)
            {
                faParam = familyManager.get_Parameter(_Name);
            }

            if (faParam == null)
            {
                // Параметр в семействе не существует
                // Посмотреть его определение
                if (_Definition == null)
                {
                    throw new System.Exception(string.Format("No parameter definition for parameter \"{0}\".", _Name));
                }
                else
                {
                    // Определение параметра найдено, инициализируем в семействе
                    CloudSharedParameters.Instance.SetCloudSPFFile();
                    faParam = familyManager.AddParameter(_Definition, _Group, _IsInstanceParam);
                    CloudSharedParameters.Instance.SetUserSPFFile();
                }
            }

            // Only type parameters get a value written here; a parameter newly added as an
            // instance parameter is left unbound.
            if (!_IsInstanceParam)
            {
                // When the parameter had to be added just above, faParam holds the new parameter.
                AttachToFamilyParameter(familyManager, faParam);
            }
        }

        /// <summary>
        /// Привязать параметр к менеджеру параметров семейства
        /// </summary>
        /// <param name="familyManager">Менеджер параметров для семейства</param>
        /// <param name="familyParameter">Параметр семейства</param>
        public void AttachToFamilyParameter(FamilyManager familyManager, FamilyParameter familyParameter)
        {
            _FamilyManager = familyManager;
            _FamilyParameter = familyParameter;

            UpdateRevitFamilyParameter();
        }

        /// <summary>
        /// Привязать параметр к элементу Revit
        /// </summary>
        /// <param name="parameter">Параметр</param>
        public void AttachToParameter(Autodesk.Revit.DB.Parameter parameter)
        {
            // The parameter is stored before the formula check, so a rejected formula parameter
            // still stays attached.
            _Parameter = parameter;

            if (_IsFormula)
            {
                throw new System.Exception("Can not attach formula parameter to element.");
            }

            UpdateRevitParameter();
        }

        /// <summary>
        /// Найти параметр в элементе по имени и определению по общему параметру
        /// </summary>
        /// <param name="element">Элемент, в котором искать</param>
        /// <returns>Найденный параметр или ошибка/исключение</returns>
        public Autodesk.Revit.DB.Parameter FindParameterInElement(Autodesk.Revit.DB.Element element)
        {
            Autodesk.Revit.DB.Parameter oParam = null;

            // получим оригинальный тип элемента
            if (_IsInstanceParam)
            {
                if (_Definition != null)
                {
                    oParam = element.get_Parameter(_Definition);
                }

                // еще раз, но по имени
                if(oParam == null)
                {
                    oParam = element.LookupParameter(_Name);
                }
            }
            else
            {
                // Type parameters are read from the element type; an element with no type gives a
                // null oType, which throws below.
                ElementType oType = element.Document.GetElement(element.GetTypeId()) as ElementType;

                if (_Definition != null)
                {
                    oParam = oType.get_Parameter(_Definition);
                }

                // еще раз по имени
                if(oParam == null)
                {
                    oParam = oType.LookupParameter(_Name);
                }
            }            

            if (oParam == null)
            {
                // Only thrown after both the definition lookup and the name lookup fail.
                throw new Exceptions.ParameterNotFoundException(string.Format(ZalroZa.Resources.KnownErrors.ParameterDoesntExistInElement, _Name, element.Id.IntegerValue));
            }
            
            return oParam;
        }

        /// <summary>
        /// Привязать параметр к параметру на выбранном элементе
        /// </summary>
        /// <param name="element">Элемент</param>
        public void AttachToElement(Autodesk.Revit.DB.Element element)
        {
            AttachToParameter(FindParameterInElement(element));
        }

        /// <summary>
        /// Подключить существующий параметр Revit к параметру. Сработает только если параметр уже привязан к элементу
        /// </summary>
        /// <param name="parameter">Параметр Revit</param>
        public void ConnectToParameter(Autodesk.Revit.DB.Parameter parameter)
        {
            // Reads in the opposite direction to AttachToParameter: the value is filled from Revit
            // and nothing is written back.
            _Parameter = parameter;
            switch (_Value.ValueType)
            {
                case CloudParameterValueTypes.INT:
                    // An empty Revit parameter reads as 0, 0.0 or an empty string. The Yes/No case
                    // does not check HasValue, so an unset parameter reads as false.
                    int intValue = _Parameter.HasValue ? _Parameter.AsInteger() : 0;
                    _Value.Set(intValue);
                    break;
                case CloudParameterValueTypes.BOOL:
                    _Value.Set(_Parameter.AsInteger() == 0 ? false : true);
                    break;
                case CloudParameterValueTypes.DOUBLE:
                    double douValue = _Parameter.HasValue ? ConvertRevitInternalValueToDoubleValue() : 0.0;
                    // Writes through the Value property, which returns the same object as the
                    // field.
                    Value.Set(douValue);
                    break;
                case CloudParameterValueTypes.TEXT:
                    string strValue = _Parameter.HasValue ? _Parameter.AsString() : String.Empty;
                    _Value.Set(strValue);
                    break;
            }
        }

        /// <summary>
        /// Подключить существующий параметр в элементе Revit к параметру
        /// </summary>
        /// <param name="element">Элемент Revit</param>
        public void ConnectToElement(Autodesk.Revit.DB.Element element)
        {
            Autodesk.Revit.DB.Parameter param = FindParameterInElement(element);
            ConnectToParameter(param);
        }

        /// <summary>
        /// Задать значение параметра-объекта CloudParameterValue
        /// </summary>
        /// <param name="value">Значение</param>
        public void Set(CloudParameterValue value)
        {
            if (value == null)
            {
                throw new System.Exception("Parameter value can not be null.");
            }

            // A value of a different type is rejected, because the write below switches on the
            // value type and would otherwise write the wrong kind of data.
            if (value.ValueType != _Value.ValueType)
            {
                throw new System.Exception("Value type does not match with parameter value type.");
            }

            // The caller's object is stored by reference, so later changes the caller makes to it
            // also change this parameter's value.
            _Value = value;

            // Writes to both the family and the element; each call does nothing when its target is
            // not attached.
            UpdateRevitFamilyParameter();
            UpdateRevitParameter();
        }

        /// <summary>
        /// Задать значение параметра Double
        /// </summary>
        /// <param name="value">Значение</param>
        public void Set(double value, Autodesk.Revit.DB.ForgeTypeId unitTypeId = null)
        {
            if (_Value.ValueType != CloudParameterValueTypes.DOUBLE)
            {
                throw new System.Exception("Parameter value can not be double.");
            }

            if (unitTypeId != null)
            {
                // The value is converted from the given unit into the parameter's own unit, not
                // into Revit internal units; with no unit given, it is taken as already being in
                // that unit.
                value = UnitUtils.Convert(value, unitTypeId, GetRevitType());
            }
            else
            {
                unitTypeId = UnitTypeId.General;
            }

            _Value.AsDouble = value;

            UpdateRevitFamilyParameter();
            UpdateRevitParameter();
        }

        /// <summary>
        /// Задать значение параметра Text
        /// </summary>
        /// <param name="value">Значение</param>
        public void Set(string value)
        {
            if (_Value.ValueType != CloudParameterValueTypes.TEXT)
            {
                throw new System.Exception("Parameter value can not be text.");
            }

            _Value.AsText = value;

            UpdateRevitFamilyParameter();
            UpdateRevitParameter();
        }

        /// <summary>
        /// Задать значение параметра Integer
        /// </summary>
        /// <param name="value">Значение</param>
        public void Set(int value)
        {
            if (_Value.ValueType != CloudParameterValueTypes.INT)
            {
                throw new System.Exception("Parameter value can not integer.");
            }

            _Value.AsInt = value;

            UpdateRevitFamilyParameter();
            UpdateRevitParameter();
        }

        /// <summary>
        /// Задать значение параметра Boolean
        /// </summary>
        /// <param name="value">Значение</param>
        public void Set(bool value)
        {
            if (_Value.ValueType != CloudParameterValueTypes.BOOL)
            {
                throw new System.Exception("Parameter value can not be bool.");
            }

            _Value.AsBool = value;

            UpdateRevitFamilyParameter();
            UpdateRevitParameter();
        }

        /// <summary>
        /// Задать значение параметра (Parameter) в элементе Revit
        /// </summary>
        /// <param name="param">Параметр-объект</param>
        public void Set(Autodesk.Revit.DB.Parameter param)
        {
            // The branch is picked by the parameter type, not by the value that is currently
            // stored.
            switch (CloudParameterUtils.ValueTypeByParameterType(_ParameterType))
            {
                case CloudParameterValueTypes.DOUBLE:
                    double value = param.AsDouble();
                    Autodesk.Revit.DB.ForgeTypeId unitInternal = CloudParameterUtils.RevitInternalUnitsByParameterType(_ParameterType);
                    if (unitInternal == UnitTypeId.General)
                    {
                        Set(value);
                    }
                    else
                    {
                        // Internal units are converted back to the parameter's unit, so the Set
                        // overload above converts them into internal units again when it writes.
                        Set(UnitUtils.ConvertFromInternalUnits(value, unitInternal));
                    }
                    break;
                case CloudParameterValueTypes.INT:
                    Set(param.AsInteger());
                    break;
                case CloudParameterValueTypes.BOOL:
                    Set(param.AsInteger() != 0);
                    break;
                case CloudParameterValueTypes.TEXT:
                    Set(param.AsString());
                    break;
            }
        }
    }
}
