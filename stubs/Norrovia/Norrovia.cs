// Stand-in for the Norrovia CMS host API: only the members this add-in and its example use.
using Norrovia.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Norrovia
{
    public class Context
    {
        public static Context Current { get; } = new Context();

        public Server Server { get; } = new Server();
    }

    public class Server
    {
        public string MapPath(string path) => Path.GetFullPath(path.TrimStart('/'));
    }
}

namespace Norrovia.Core
{
    public class Result
    {
        public bool Succeeded { get; init; }

        public string Message { get; init; }

        public static Result<T> Ok<T>(T value) => new Result<T> { Succeeded = true, Value = value };

        public static Result<T> Fail<T>(string message) => new Result<T> { Message = message };
    }

    public class Result<T> : Result
    {
        public T Value { get; init; }
    }
}

namespace Norrovia.Content.ExternalTranslations
{
    public abstract class TranslationProvider
    {
        public abstract Result<IEnumerable<string>> Translate(CultureInfo sourceLanguageInfo, CultureInfo destinationLanguageInfo, bool htmlText, IEnumerable<string> sourceText);
    }
}

namespace Norrovia.Extensibility.AddIns
{
    public class AddInAttribute(string value) : Attribute
    {
        public string Value => value;
    }

    public class AddInNameAttribute(string value) : AddInAttribute(value);

    public class AddInDescriptionAttribute(string value) : AddInAttribute(value);

    public class AddInParameterAttribute(string value) : AddInAttribute(value);

    public class AddInLabelAttribute(string value) : AddInAttribute(value);

    public class AddInParameterEditorAttribute(Type editorType, string parameters) : Attribute
    {
        public Type EditorType => editorType;

        public string Parameters => parameters;
    }
}

namespace Norrovia.Extensibility.Editors
{
    public class DropDownParameterEditor { }

    public class FileSelectEditor { }

    public class TextParameterEditor { }

    public interface IDropDownOptionActions
    {
        Hashtable GetOptions(string dropdownName);

        List<string> GetParametersToHide(string dropdownName, string optionKey);

        List<string> GetSectionsToHide(string dropdownName, string optionKey);
    }
}
