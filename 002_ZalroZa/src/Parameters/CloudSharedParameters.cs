namespace ZalroZa.Parameters
{
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using Autodesk.Revit.DB;
    using Resources;
    using Settings;
    using Utils;

    /// <summary>
    /// Базовый класс для работы с общими параметрами
    /// </summary>
    /// <exception cref="System.Exception">
    /// Если не найден ФОП, использующийся talraTo
    /// Если не найден файл с общими параметрами
    /// </exception>
    internal class CloudSharedParameters
    {
        protected string _UserSPFFile = null;
        protected string _CloudSPFFile = null;

        /// <summary>
        /// One instance per process; its constructor throws if the tool's parameter file is absent
        /// or cannot be opened, and a later access then retries.
        /// </summary>
        private static CloudSharedParameters _Instance = null;
        /// <summary>
        /// Singleton
        /// </summary>
        public static CloudSharedParameters Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new CloudSharedParameters();
                }

                return _Instance;
            }
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        private CloudSharedParameters()
        {
            // The user's shared parameter file path is saved first so it can be restored after the
            // tool's own file has been opened.
            _UserSPFFile = RuntimeSettings.Current.UIApp.Application.SharedParametersFilename;            
            _CloudSPFFile = Path.Combine(RuntimeSettings.GetExecutingDirectory(), $"Files\\SPF\\SPF.{LanguageUtils.GetCurrentLanguageCode()}.txt");

            // Checked before the application is switched over, so a missing file never leaves the
            // user's path replaced.
            if (!File.Exists(_CloudSPFFile))
            {
                throw new System.Exception(UnknownErrors.NoSharedParametersFileFoud);
            }

            // OpenSharedParameterFile reads whatever file the application currently points to, so
            // the tool's file is set, opened and then the user's path is put back.
            SetCloudSPFFile();
            _DefFile = RuntimeSettings.Current.UIApp.Application.OpenSharedParameterFile();
            SetUserSPFFile();

            // Opening can return null even when the file exists, so this is a second, separate
            // failure from the one above.
            if (DefFile == null)
            {
                throw new System.Exception(UnknownErrors.NoSharedParametersFileFoud);
            }
        }

        /// <summary>
        /// Привязать ФОП от talrato
        /// </summary>
        public void SetCloudSPFFile()
        {
            RuntimeSettings.Current.UIApp.Application.SharedParametersFilename = _CloudSPFFile;
        }

        /// <summary>
        /// Привязать ФОП пользователя
        /// </summary>
        public void SetUserSPFFile()
        {
            RuntimeSettings.Current.UIApp.Application.SharedParametersFilename = _UserSPFFile;
        }

        private Autodesk.Revit.DB.DefinitionFile _DefFile;
        /// <summary>
        /// Свойство - файл определений общих параметров
        /// </summary>
        public Autodesk.Revit.DB.DefinitionFile DefFile
        {
            get { return _DefFile;}
        }
       
        /// <summary>
        /// Найти определение по имени
        /// </summary>
        /// <param name="sharedParameterName">Имя</param>
        /// <returns>Если найден, возвращает определение, если нет, выбрасывает исключение</returns>
        public Autodesk.Revit.DB.ExternalDefinition GetDefinition(string sharedParameterName)
        {
            // Scans every group and returns the first definition whose name matches exactly, so a
            // duplicate name in a later group is never reached.
            IEnumerable<ExternalDefinition> Queryes = from DefinitionGroup dg in
                            _DefFile.Groups
                        from ExternalDefinition d in dg.Definitions
                        where d.Name == sharedParameterName
                        select d;

            // The query is never null; an empty result means the name is absent and is reported as
            // an error instead of returning null.
            if(Queryes == null || Queryes.Count() < 1)
            {
                throw new System.Exception(string.Format(UnknownErrors.SharedParametersFileDoesNotContainParameter, sharedParameterName));
            }

            return Queryes.First();
        }
    }
}
