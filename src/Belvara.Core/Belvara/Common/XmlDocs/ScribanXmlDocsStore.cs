/*
 * Fills a shared documentation store with help text for the Scriban built-in function classes, so
 * other code can look up a summary, a return description and per-parameter text for a type,
 * property or method by its fully qualified name. A single static method runs when the module
 * loads and makes one long, flat series of write calls: 13 type entries, then 2 property entries,
 * then 116 method entries. Each method entry pairs a descriptor (declaring type name, method name,
 * parameter type names) with a docs object (summary, returns, parameter-name map). No call here
 * reads the store back, so the entries have no ordering dependency on one another.
 */
using Scriban;
using Scriban.Functions;
using System;
using System.Collections.Generic;

namespace Belvara.Common.XmlDocs;

/// <summary>
/// Static holder for the registration routine. It declares no fields, so everything it produces
/// ends up in XmlDocsStore rather than in this class.
/// </summary>
public static class ScribanXmlDocsStore
{
    /// <summary>
    /// The module initializer attribute makes the runtime call Register once, when this assembly's
    /// module is first used, before other code in the module can touch its types. Code in this
    /// assembly therefore finds the entries already present without calling anything first. The
    /// compiler only accepts the attribute on a static, parameterless, void method that is public
    /// or internal. Changing that shape breaks the build rather than silently skipping
    /// registration.
    /// </summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    public static void Register()
    {
        // Type keys are plain strings, not typeof references. The compiler does not check them, so
        // a key must be written in exactly the form that lookups use. In this case that form is
        // the full namespace plus the type name.
        XmlDocsStore.AddType("Scriban.Functions.ArrayFunctions", "Array functions available through the object 'array' in scriban.");
        // A nested type is written with a dot between the outer and inner names, as in XML
        // documentation IDs. Reflection's Type.FullName uses a plus sign for nesting instead. Code
        // that builds lookup keys from reflection has to convert between the two forms, or it will
        // not match this entry.
        XmlDocsStore.AddType("Scriban.Functions.ArrayFunctions.ListProcessor", "Delegate type for function used to process a list");
        // BuiltinFunctions.DefaultBuiltins and LiquidBuiltinsFunctions.DefaultBuiltins share a
        // simple name. Only the full outer-type prefix keeps them as two separate keys.
        XmlDocsStore.AddType("Scriban.Functions.BuiltinFunctions.DefaultBuiltins", "Use an internal object to create all default builtins just once to avoid allocations of delegates/IScriptCustomFunction");
        // The text is stored exactly as written, with embedded newlines and the leading spaces
        // carried over from source indentation. It holds a markdown table and an in-page anchor,
        // so whatever displays it decides whether to render markdown or show the raw text. Nothing
        // here trims or reformats it.
        XmlDocsStore.AddType("Scriban.Functions.DateTimeFunctions", "A datetime object represents an instant in time, expressed as a date and time of day.\n            \n             | Name             | Description\n             |--------------    |-----------------\n             | `.year`          | Gets the year of a date object\n             | `.month`         | Gets the month of a date object\n             | `.day`           | Gets the day in the month of a date object\n             | `.day_of_year`   | Gets the day within the year\n             | `.hour`          | Gets the hour of the date object\n             | `.minute`        | Gets the minute of the date object\n             | `.second`        | Gets the second of the date object\n             | `.millisecond`   | Gets the millisecond of the date object\n            \n             [:top:](#builtins)\n             #### Binary operations\n            \n             The subtract operation `date1 - date2`: Subtract `date2` from `date1` and return a timespan internal object (see timespan object below).\n            \n             Other comparison operators(`==`, `!=`, `<=`, `>=`, `<`, `>`) are also working with date objects.\n            \n             A `timespan` and also the added to a `datetime` object.");
        XmlDocsStore.AddType("Scriban.Functions.HtmlFunctions", "Html functions available through the builtin object 'html'.");
        XmlDocsStore.AddType("Scriban.Functions.IncludeFunction", "The include function available through the function 'include' in scriban.");
        XmlDocsStore.AddType("Scriban.Functions.LiquidBuiltinsFunctions", "Builtins functions for a Liquid TemplateContext");
        XmlDocsStore.AddType("Scriban.Functions.LiquidBuiltinsFunctions.DefaultBuiltins", "Use an internal object to create all default builtins just once to avoid allocations of delegates/IScriptCustomFunction");
        XmlDocsStore.AddType("Scriban.Functions.MathFunctions", "Math functions available through the object 'math' in scriban.");
        XmlDocsStore.AddType("Scriban.Functions.ObjectFunctions", "Object functions available through the builtin object 'object'.");
        // The doubled backslashes are C# string escaping, so the stored text holds half as many.
        // Worked through: the code's `\"\\d+\\.\\d+\"` is stored as `"\d+\.\d+"`, and the code's
        // `\"\\\\d+\\\\.\\\\d+\"` is stored as `"\\d+\\.\\d+"`. The stored help therefore shows
        // the template author the single-versus-doubled contrast it describes.
        XmlDocsStore.AddType("Scriban.Functions.RegexFunctions", "Functions exposed through `regex` builtin object.\n            \n             >*Note:* If your regular expression contains backslashes (` \\ `), you will need to do one of the following:\n             >- Anywhere you would use a ` \\ `, use two.  For example: `\"\\d+\\.\\d+\"` becomes `\"\\\\d+\\\\.\\\\d+\"`\n             >- Use [verbatim strings](language.md#31-strings).  For example: `\"\\d+\\.\\d+\"` becomes `` `\\d+\\.\\d+` ``");
        XmlDocsStore.AddType("Scriban.Functions.StringFunctions", "String functions available through the builtin object 'string`.");
        // Same verbatim layout as the datetime entry. The table rows are only text, and nothing
        // here connects the listed member names to real members.
        XmlDocsStore.AddType("Scriban.Functions.TimeSpanFunctions", "A timespan object represents a time interval.\n            \n             | Name             | Description\n             |--------------    |-----------------\n             | `.days`          | Gets the number of days of this interval\n             | `.hours`         | Gets the number of hours of this interval\n             | `.minutes`       | Gets the number of minutes of this interval\n             | `.seconds`       | Gets the number of seconds of this interval\n             | `.milliseconds`  | Gets the number of milliseconds of this interval\n             | `.total_days`    | Gets the total number of days in fractional part\n             | `.total_hours`   | Gets the total number of hours in fractional part\n             | `.total_minutes` | Gets the total number of minutes in fractional part\n             | `.total_seconds` | Gets the total number of seconds  in fractional part\n             | `.total_milliseconds` | Gets the total number of milliseconds  in fractional part");
        // Property keys use the same dotted form as type keys, with the declaring type followed by
        // the property name. They go through AddProperty rather than AddType or AddMethod, so they
        // are registered by a separate call.
        XmlDocsStore.AddProperty("Scriban.Functions.DateTimeFunctions.Format", "Gets or sets the format used to format all dates");
        // The property entry carries only a summary string. There is no returns or parameter text,
        // unlike the method entries that follow.
        XmlDocsStore.AddProperty("Scriban.Functions.TimeSpanFunctions.Zero", "Returns a timespan object that represents a 0 interval");
        // Each descriptor identifies one method overload by three parts: the declaring type, the
        // method name, and the ordered parameter type names in XML-documentation form. Two
        // overloads with the same name on one type must differ in this array, or they describe the
        // same key. Here Add is named by IEnumerable followed by Object.
        XmlDocsMethodDescriptor m0 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Add", new[] { "System.Collections.IEnumerable", "System.Object" });
        // The locals are declared returns-first for each entry. The number in each name ties the
        // descriptor mN to its docsN_ strings. Every entry lives in the same method scope, so a
        // new entry needs the next unused number, or the compiler reports a duplicate local.
        System.String docs0_returns = "A new list with the value added";
        System.String docs0_summary = "Adds a value to the input list.";
        // The parameter map is keyed by parameter name. Nothing in it links a key to a position in
        // the descriptor's type array, so each key has to match the method's declared parameter
        // name for a reader to pair them.
        Dictionary<string, string> docs0_parameters = new Dictionary<string, string>();
        // Indexer assignment replaces the value if the same key appears twice, whereas
        // Dictionary.Add would throw. A repeated key here would silently keep the later text.
        docs0_parameters["list"] = "The input list";
        docs0_parameters["value"] = "The value to add at the end of the list";
        // MethodXmlDocs takes summary first, then returns, then parameters. The call passes
        // docs0_summary before docs0_returns even though the locals were declared in the opposite
        // order. Swapping the first two arguments would still compile, because both are strings.
        XmlDocsStore.AddMethod(m0, new MethodXmlDocs(docs0_summary, docs0_returns, docs0_parameters));
        // AddRange and Concat (m3) carry the same parameter types and the same texts. They stay
        // separate entries only because the method names differ.
        XmlDocsMethodDescriptor m1 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "AddRange", new[] { "System.Collections.IEnumerable", "System.Collections.IEnumerable" });
        System.String docs1_returns = "The concatenation of the two input lists";
        System.String docs1_summary = "Concatenates two lists.";
        Dictionary<string, string> docs1_parameters = new Dictionary<string, string>();
        docs1_parameters["list1"] = "The 1st input list";
        docs1_parameters["list2"] = "The 2nd input list";
        XmlDocsStore.AddMethod(m1, new MethodXmlDocs(docs1_summary, docs1_returns, docs1_parameters));
        // A single-element array still names the one parameter's type. That keeps this Compact
        // overload distinct from any other Compact overload with a different parameter list.
        XmlDocsMethodDescriptor m2 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Compact", new[] { "System.Collections.IEnumerable" });
        System.String docs2_returns = "Returns a list with null value removed";
        System.String docs2_summary = "Removes any null values from the input list.";
        Dictionary<string, string> docs2_parameters = new Dictionary<string, string>();
        docs2_parameters["list"] = "An input list";
        XmlDocsStore.AddMethod(m2, new MethodXmlDocs(docs2_summary, docs2_returns, docs2_parameters));
        // From this entry on, the map is built inline. `["list1"] = ...` inside a collection
        // initializer calls the indexer setter, so it produces the same dictionary as the
        // step-by-step form above. A duplicated key would likewise keep the last value.
        XmlDocsMethodDescriptor m3 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Concat", new[] { "System.Collections.IEnumerable", "System.Collections.IEnumerable" });
        System.String docs3_returns = "The concatenation of the two input lists";
        System.String docs3_summary = "Concatenates two lists.";
        XmlDocsStore.AddMethod(m3, new MethodXmlDocs(docs3_summary, docs3_returns, new Dictionary<string, string>{
            ["list1"] = "The 1st input list", 
            ["list2"] = "The 2nd input list", 
        }));
        // The leading TemplateContext and SourceSpan are listed in the type array and also named
        // in the parameter map as context and span. They are documented like any other parameter.
        // The list parameter here is IList rather than IEnumerable, and the array must say IList
        // to match this overload.
        XmlDocsMethodDescriptor m4 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Cycle", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Collections.IList", "System.Object" });
        System.String docs4_returns = "Returns a list with null value removed";
        System.String docs4_summary = "Loops through a group of strings and outputs them in the order that they were passed as parameters. Each time cycle is called, the next string that was passed as a parameter is output.";
        XmlDocsStore.AddMethod(m4, new MethodXmlDocs(docs4_summary, docs4_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["list"] = "An input list", 
            ["group"] = "The group used. Default is `null`", 
        }));
        // The function argument is typed System.Object, so the descriptor records Object, not a
        // delegate type. The help text is what tells the reader it is meant to be a function.
        XmlDocsMethodDescriptor m5 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Each", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Collections.IEnumerable", "System.Object" });
        System.String docs5_returns = "Returns a list with each item being transformed by the function.";
        System.String docs5_summary = "Applies the specified function to each element of the input.";
        XmlDocsStore.AddMethod(m5, new MethodXmlDocs(docs5_summary, docs5_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["list"] = "An input list", 
            ["function"] = "The function to apply to each item in the list", 
        }));
        // Same four-part shape as Each: context, span, IEnumerable and Object. The two are told
        // apart only by method name.
        XmlDocsMethodDescriptor m6 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Filter", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Collections.IEnumerable", "System.Object" });
        System.String docs6_returns = "Returns a new list which contains only those elements which match the filter function.";
        System.String docs6_summary = "Filters the input list according the supplied filter function.";
        XmlDocsStore.AddMethod(m6, new MethodXmlDocs(docs6_summary, docs6_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["list"] = "An input list", 
            ["function"] = "The function used to test each elemement of the list", 
        }));
        // First takes just the list. No context or span precede it, so its type array has one
        // element.
        XmlDocsMethodDescriptor m7 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "First", new[] { "System.Collections.IEnumerable" });
        System.String docs7_returns = "The first element of the input `list`.";
        System.String docs7_summary = "Returns the first element of the input `list`.";
        XmlDocsStore.AddMethod(m7, new MethodXmlDocs(docs7_summary, docs7_returns, new Dictionary<string, string>{
            ["list"] = "The input list", 
        }));
        // Framework type names are used, not C# keywords: System.Int32 rather than int. A key
        // written with the keyword would not match this form.
        XmlDocsMethodDescriptor m8 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "InsertAt", new[] { "System.Collections.IEnumerable", "System.Int32", "System.Object" });
        System.String docs8_returns = "A new list with the element inserted.";
        System.String docs8_summary = "Inserts a `value` at the specified index in the input `list`.";
        XmlDocsStore.AddMethod(m8, new MethodXmlDocs(docs8_summary, docs8_returns, new Dictionary<string, string>{
            ["list"] = "The input list", 
            ["index"] = "The index in the list where to insert the element", 
            ["value"] = "The value to insert", 
        }));
        // Five parameter types, ending in Object for the optional transform function. The map
        // names all five, so here it covers the whole array.
        XmlDocsMethodDescriptor m9 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Join", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Collections.IEnumerable", "System.String", "System.Object" });
        System.String docs9_returns = "A new list with the element inserted.";
        System.String docs9_summary = "Joins the element of a list separated by a delimiter string and return the concatenated string.";
        XmlDocsStore.AddMethod(m9, new MethodXmlDocs(docs9_summary, docs9_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["list"] = "The input list", 
            ["delimiter"] = "The delimiter string to use to separate elements in the output string", 
            ["function"] = "An optional function that will receive the string representation of the item to join and can transform the text before joining.", 
        }));
        // Mirrors First: one IEnumerable parameter and a single map key.
        XmlDocsMethodDescriptor m10 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Last", new[] { "System.Collections.IEnumerable" });
        System.String docs10_returns = "The last element of the input `list`.";
        System.String docs10_summary = "Returns the last element of the input `list`.";
        XmlDocsStore.AddMethod(m10, new MethodXmlDocs(docs10_summary, docs10_returns, new Dictionary<string, string>{
            ["list"] = "The input list", 
        }));
        // Returns text is null here, not an empty string, and the null is handed straight to
        // MethodXmlDocs. Eight entries in this method do this: Limit, Map, Offset, ApplyFunction,
        // Now, ObjectFunctions.Format, Typeof and Kind.
        XmlDocsMethodDescriptor m11 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Limit", new[] { "System.Collections.IEnumerable", "System.Int32" });
        System.String docs11_returns = null;
        System.String docs11_summary = "Returns a limited number of elments from the input list";
        XmlDocsStore.AddMethod(m11, new MethodXmlDocs(docs11_summary, docs11_returns, new Dictionary<string, string>{
            ["list"] = "The input list", 
            ["count"] = "The number of elements to return from the input list", 
        }));
        // The list parameter of Map is typed System.Object rather than IEnumerable. The descriptor
        // must record Object for this overload.
        XmlDocsMethodDescriptor m12 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Map", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Object", "System.String" });
        System.String docs12_returns = null;
        System.String docs12_summary = "Accepts an array element's attribute as a parameter and creates an array out of each array element's value.";
        XmlDocsStore.AddMethod(m12, new MethodXmlDocs(docs12_summary, docs12_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["list"] = "The input list", 
            ["member"] = "The member to extract the value from", 
        }));
        // Offset pairs an IEnumerable with an Int32 whose map key is index, not count as in Limit.
        // Keys follow each method's own parameter names.
        XmlDocsMethodDescriptor m13 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Offset", new[] { "System.Collections.IEnumerable", "System.Int32" });
        System.String docs13_returns = null;
        System.String docs13_summary = "Returns the remaining of the list after the specified offset";
        XmlDocsStore.AddMethod(m13, new MethodXmlDocs(docs13_summary, docs13_returns, new Dictionary<string, string>{
            ["list"] = "The input list", 
            ["index"] = "The index of a list to return elements", 
        }));
        // RemoveAt takes IList, not IEnumerable, matching the descriptor's first type name.
        XmlDocsMethodDescriptor m14 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "RemoveAt", new[] { "System.Collections.IList", "System.Int32" });
        System.String docs14_returns = "A new list with the element removed. If index is negative, remove at the end of the list.";
        System.String docs14_summary = "Removes an element at the specified `index` from the input `list`";
        XmlDocsStore.AddMethod(m14, new MethodXmlDocs(docs14_summary, docs14_returns, new Dictionary<string, string>{
            ["list"] = "The input list", 
            ["index"] = "The index of a list to return elements", 
        }));
        // A single IEnumerable parameter, the same shape as First, Last, Size and Uniq. Only the
        // method name separates these five entries.
        XmlDocsMethodDescriptor m15 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Reverse", new[] { "System.Collections.IEnumerable" });
        System.String docs15_returns = "A new list in reversed order.";
        System.String docs15_summary = "Reverses the input `list`";
        XmlDocsStore.AddMethod(m15, new MethodXmlDocs(docs15_summary, docs15_returns, new Dictionary<string, string>{
            ["list"] = "The input list", 
        }));
        // ArrayFunctions.Size, ObjectFunctions.Size (m55) and StringFunctions.Size (m86) share a
        // method name. The declaring-type string in each descriptor keeps them apart, and their
        // parameter types also differ: IEnumerable, Object and String.
        XmlDocsMethodDescriptor m16 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Size", new[] { "System.Collections.IEnumerable" });
        System.String docs16_returns = "A number of elements in the input `list`.";
        System.String docs16_summary = "Returns the number of elements in the input `list`";
        XmlDocsStore.AddMethod(m16, new MethodXmlDocs(docs16_summary, docs16_returns, new Dictionary<string, string>{
            ["list"] = "The input list", 
        }));
        // Sort has the same type array as Map (context, span, Object, String). The two are
        // separate entries because of the method name.
        XmlDocsMethodDescriptor m17 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Sort", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Object", "System.String" });
        System.String docs17_returns = "A list sorted according to the value of each element or the value of the specified `member` of each element.";
        System.String docs17_summary = "Sorts the elements of the input `list` according to the value of each element or the value of the specified `member` of each element";
        XmlDocsStore.AddMethod(m17, new MethodXmlDocs(docs17_summary, docs17_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["list"] = "The input list", 
            ["member"] = "The member name to sort according to its value. Null by default, meaning that the element's value are used instead.", 
        }));
        // Uniq has one IEnumerable parameter, one map key, and both summary and returns filled in.
        XmlDocsMethodDescriptor m18 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Uniq", new[] { "System.Collections.IEnumerable" });
        System.String docs18_returns = "A list of unique elements of the input `list`.";
        System.String docs18_summary = "Returns the unique elements of the input `list`.";
        XmlDocsStore.AddMethod(m18, new MethodXmlDocs(docs18_summary, docs18_returns, new Dictionary<string, string>{
            ["list"] = "The input list", 
        }));
        // This is ArrayFunctions.Contains over IEnumerable and Object. StringFunctions.Contains
        // (m69) takes two strings and is a separate key, because both its type and its parameters
        // differ.
        XmlDocsMethodDescriptor m19 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "Contains", new[] { "System.Collections.IEnumerable", "System.Object" });
        System.String docs19_returns = "**true** if `item` is in `list`; otherwise **false**";
        System.String docs19_summary = "Returns if a `list` contains a specific `item`.";
        XmlDocsStore.AddMethod(m19, new MethodXmlDocs(docs19_summary, docs19_returns, new Dictionary<string, string>{
            ["list"] = "The input list", 
            ["item"] = "The input item", 
        }));
        // The last parameter type is the nested delegate registered at the top as a type entry. It
        // uses the same dotted nested form, Scriban.Functions.ArrayFunctions.ListProcessor.
        XmlDocsMethodDescriptor m20 = new XmlDocsMethodDescriptor("Scriban.Functions.ArrayFunctions", "ApplyFunction", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Collections.IEnumerable", "System.Object", "Scriban.Functions.ArrayFunctions.ListProcessor" });
        System.String docs20_returns = null;
        System.String docs20_summary = "Attempts to apply a Scriban function to a list and returns the results as a ScriptRange";
        // A null parameter map is passed instead of an empty dictionary. This happens for three
        // entries here: ApplyFunction, Now and Uuid. Code reading these docs has to allow for a
        // missing map.
        XmlDocsStore.AddMethod(m20, new MethodXmlDocs(docs20_summary, docs20_returns, null));
        // Now gets null for its parameter type array rather than an empty array. Uuid (m46) does
        // the same. These are the two descriptors built that way.
        XmlDocsMethodDescriptor m21 = new XmlDocsMethodDescriptor("Scriban.Functions.DateTimeFunctions", "Now", null);
        System.String docs21_returns = null;
        System.String docs21_summary = "Returns a datetime object of the current time, including the hour, minutes, seconds and milliseconds.";
        XmlDocsStore.AddMethod(m21, new MethodXmlDocs(docs21_summary, docs21_returns, null));
        // The days parameter is System.Double, so a fractional value such as 1.5 fits the recorded
        // signature. AddMonths and AddYears record System.Int32 instead.
        XmlDocsMethodDescriptor m22 = new XmlDocsMethodDescriptor("Scriban.Functions.DateTimeFunctions", "AddDays", new[] { "System.DateTime", "System.Double" });
        System.String docs22_returns = "A new date";
        System.String docs22_summary = "Adds the specified number of days to the input date.";
        XmlDocsStore.AddMethod(m22, new MethodXmlDocs(docs22_summary, docs22_returns, new Dictionary<string, string>{
            ["date"] = "The date.", 
            ["days"] = "The days.", 
        }));
        // Months are recorded as System.Int32, so only whole numbers match this signature, unlike
        // the Double used for days, hours, minutes, seconds and milliseconds.
        XmlDocsMethodDescriptor m23 = new XmlDocsMethodDescriptor("Scriban.Functions.DateTimeFunctions", "AddMonths", new[] { "System.DateTime", "System.Int32" });
        System.String docs23_returns = "A new date";
        System.String docs23_summary = "Adds the specified number of months to the input date.";
        XmlDocsStore.AddMethod(m23, new MethodXmlDocs(docs23_summary, docs23_returns, new Dictionary<string, string>{
            ["date"] = "The date.", 
            ["months"] = "The months.", 
        }));
        // AddYears uses the same Int32 shape as AddMonths. Only the method name and the map key
        // differ.
        XmlDocsMethodDescriptor m24 = new XmlDocsMethodDescriptor("Scriban.Functions.DateTimeFunctions", "AddYears", new[] { "System.DateTime", "System.Int32" });
        System.String docs24_returns = "A new date";
        System.String docs24_summary = "Adds the specified number of years to the input date.";
        XmlDocsStore.AddMethod(m24, new MethodXmlDocs(docs24_summary, docs24_returns, new Dictionary<string, string>{
            ["date"] = "The date.", 
            ["years"] = "The years.", 
        }));
        // The hours parameter is Double, like days. The returns and date texts are the same as in
        // the other Add entries, but each entry gets its own literal.
        XmlDocsMethodDescriptor m25 = new XmlDocsMethodDescriptor("Scriban.Functions.DateTimeFunctions", "AddHours", new[] { "System.DateTime", "System.Double" });
        System.String docs25_returns = "A new date";
        System.String docs25_summary = "Adds the specified number of hours to the input date.";
        XmlDocsStore.AddMethod(m25, new MethodXmlDocs(docs25_summary, docs25_returns, new Dictionary<string, string>{
            ["date"] = "The date.", 
            ["hours"] = "The hours.", 
        }));
        // AddMinutes has the same DateTime-plus-Double shape as AddHours. The map key becomes
        // minutes.
        XmlDocsMethodDescriptor m26 = new XmlDocsMethodDescriptor("Scriban.Functions.DateTimeFunctions", "AddMinutes", new[] { "System.DateTime", "System.Double" });
        System.String docs26_returns = "A new date";
        System.String docs26_summary = "Adds the specified number of minutes to the input date.";
        XmlDocsStore.AddMethod(m26, new MethodXmlDocs(docs26_summary, docs26_returns, new Dictionary<string, string>{
            ["date"] = "The date.", 
            ["minutes"] = "The minutes.", 
        }));
        // AddSeconds has the same shape again, with the key seconds.
        XmlDocsMethodDescriptor m27 = new XmlDocsMethodDescriptor("Scriban.Functions.DateTimeFunctions", "AddSeconds", new[] { "System.DateTime", "System.Double" });
        System.String docs27_returns = "A new date";
        System.String docs27_summary = "Adds the specified number of seconds to the input date.";
        XmlDocsStore.AddMethod(m27, new MethodXmlDocs(docs27_summary, docs27_returns, new Dictionary<string, string>{
            ["date"] = "The date.", 
            ["seconds"] = "The seconds.", 
        }));
        // The map key is millis, the declared parameter name, not milliseconds. Keys come from the
        // parameter, not from the method name.
        XmlDocsMethodDescriptor m28 = new XmlDocsMethodDescriptor("Scriban.Functions.DateTimeFunctions", "AddMilliseconds", new[] { "System.DateTime", "System.Double" });
        System.String docs28_returns = "A new date";
        System.String docs28_summary = "Adds the specified number of milliseconds to the input date.";
        XmlDocsStore.AddMethod(m28, new MethodXmlDocs(docs28_summary, docs28_returns, new Dictionary<string, string>{
            ["date"] = "The date.", 
            ["millis"] = "The milliseconds.", 
        }));
        // DateTimeFunctions.Parse takes the context first, then three strings: text, pattern and
        // culture. Culture is a string here, while ToString below takes a CultureInfo.
        XmlDocsMethodDescriptor m29 = new XmlDocsMethodDescriptor("Scriban.Functions.DateTimeFunctions", "Parse", new[] { "Scriban.TemplateContext", "System.String", "System.String", "System.String" });
        System.String docs29_returns = "A date object";
        System.String docs29_summary = "Parses the specified input string to a date object.";
        XmlDocsStore.AddMethod(m29, new MethodXmlDocs(docs29_summary, docs29_returns, new Dictionary<string, string>{
            ["context"] = "The template context.", 
            ["text"] = "A text representing a date.", 
            ["pattern"] = "The date format pattern. See `to_string` method about the format of a pattern.", 
            ["culture"] = "The culture used to format the datetime. Default is current culture.", 
        }));
        // A nullable DateTime is written System.Nullable{System.DateTime}, with braces as in XML
        // documentation IDs, not the C# DateTime? form. The third parameter is a CultureInfo
        // object rather than a culture name string.
        XmlDocsMethodDescriptor m30 = new XmlDocsMethodDescriptor("Scriban.Functions.DateTimeFunctions", "ToString", new[] { "System.Nullable{System.DateTime}", "System.String", "System.Globalization.CultureInfo" });
        System.String docs30_returns = "A `String` that represents this instance.";
        // A single string holds the whole modifier table and examples, with \n separating lines
        // and \" escaping quotes. Nothing here parses or checks the listed modifiers; they are
        // display text only.
        System.String docs30_summary = "Converts a datetime object to a textual representation using the specified format string.\n            \n             By default, if you are using a date, it will use the format specified by `date.format` which defaults to `date.default_format` (readonly) which default to `%d %b %Y`\n            \n             You can override the format used for formatting all dates by assigning the a new format: `date.format = '%a %b %e %T %Y';`\n            \n             You can recover the default format by using `date.format = date.default_format;`\n            \n             By default, the to_string format is using the **current culture**, but you can switch to an invariant culture by using the modifier `%g`\n            \n             For example, using `%g %d %b %Y` will output the date using an invariant culture.\n            \n             If you are using `%g` alone, it will output the date with `date.format` using an invariant culture.\n            \n             Suppose that `date.now` would return the date `2013-09-12 22:49:27 +0530`, the following table explains the format modifiers:\n            \n             | Format | Result            | Description\n             |--------|-------------------|--------------------------------------------\n             | `\"%a\"` |  `\"Thu\"`          | Name of week day in short form of the\n             | `\"%A\"` |  `\"Thursday\"`     | Week day in full form of the time\n             | `\"%b\"` |  `\"Sep\"`          | Month in short form of the time\n             | `\"%B\"` |  `\"September\"`    | Month in full form of the time\n             | `\"%c\"` |                   | Date and time (%a %b %e %T %Y)\n             | `\"%C\"` |  `\"20\"`           | Century of the time\n             | `\"%d\"` |  `\"12\"`           | Day of the month of the time\n             | `\"%D\"` |  `\"09/12/13\"`     | Date (%m/%d/%y)\n             | `\"%e\"` |  `\"12\"`           | Day of the month, blank-padded ( 1..31)\n             | `\"%F\"` |  `\"2013-09-12\"`   | ISO 8601 date (%Y-%m-%d)\n             | `\"%h\"` |  `\"Sep\"`          | Alias for %b\n             | `\"%H\"` |  `\"22\"`           | Hour of the time in 24 hour clock format\n             | `\"%I\"` |  `\"10\"`           | Hour of the time in 12 hour clock format\n             | `\"%j\"` |  `\"255\"`          | Day of the year (001..366) (3 digits, left padded with zero)\n             | `\"%k\"` |  `\"22\"`           | Hour of the time in 24 hour clock format, blank-padded ( 0..23)\n             | `\"%l\"` |  `\"10\"`           | Hour of the time in 12 hour clock format, blank-padded ( 0..12)\n             | `\"%L\"` |  `\"000\"`          | Millisecond of the time (3 digits, left padded with zero)\n             | `\"%m\"` |  `\"09\"`           | Month of the time\n             | `\"%M\"` |  `\"49\"`           | Minutes of the time (2 digits, left padded with zero e.g 01 02)\n             | `\"%n\"` |                   | Newline character (\\n)\n             | `\"%N\"` |  `\"000000000\"`    | Nanoseconds of the time (9 digits, left padded with zero)\n             | `\"%p\"` |  `\"PM\"`           | Gives AM / PM of the time\n             | `\"%P\"` |  `\"pm\"`           | Gives am / pm of the time\n             | `\"%r\"` |  `\"10:49:27 PM\"`  | Long time in 12 hour clock format (%I:%M:%S %p)\n             | `\"%R\"` |  `\"22:49\"`        | Short time in 24 hour clock format (%H:%M)\n             | `\"%s\"` |                   | Number of seconds since 1970-01-01 00:00:00 +0000\n             | `\"%S\"` |  `\"27\"`           | Seconds of the time\n             | `\"%t\"` |                   | Tab character (\\t)\n             | `\"%T\"` |  `\"22:49:27\"`     | Long time in 24 hour clock format (%H:%M:%S)\n             | `\"%u\"` |  `\"4\"`            | Day of week of the time (from 1 for Monday to 7 for Sunday)\n             | `\"%U\"` |  `\"36\"`           | Week number of the current year, starting with the first Sunday as the first day of the first week (00..53)\n             | `\"%v\"` |  `\"12-SEP-2013\"`  | VMS date (%e-%b-%Y) (culture invariant)\n             | `\"%V\"` |  `\"37\"`           | Week number of the current year according to ISO 8601 (01..53)\n             | `\"%W\"` |  `\"36\"`           | Week number of the current year, starting with the first Monday as the first day of the first week (00..53)\n             | `\"%w\"` |  `\"4\"`            | Day of week of the time (from 0 for Sunday to 6 for Saturday)\n             | `\"%x\"` |                   | Preferred representation for the date alone, no time\n             | `\"%X\"` |                   | Preferred representation for the time alone, no date\n             | `\"%y\"` |  `\"13\"`           | Gives year without century of the time\n             | `\"%Y\"` |  `\"2013\"`         | Year of the time\n             | `\"%Z\"` |  `\"+05:30\"`       | Gives Time Zone of the time\n             | `\"%%\"` |  `\"%\"`            | Output the character `%`\n            \n             Note that the format is using a good part of the ruby format ([source](http://apidock.com/ruby/DateTime/strftime))\n             ```scriban-html\n             {{ date.parse '2016/01/05' | date.to_string '%d %b %Y' }}\n             {{ date.parse '2016/01/05' | date.to_string '%d %B %Y' 'fr-FR' }}\n             ```\n             ```html\n             05 Jan 2016\n             05 janvier 2016\n             ```";
        XmlDocsStore.AddMethod(m30, new MethodXmlDocs(docs30_summary, docs30_returns, new Dictionary<string, string>{
            ["datetime"] = "The input datetime to format", 
            ["pattern"] = "The date format pattern.", 
            ["culture"] = "The culture used to format the datetime", 
        }));
        // HtmlFunctions.Strip takes a TemplateContext and a String. StringFunctions.Strip (m91)
        // takes only a String and is a separate key.
        XmlDocsMethodDescriptor m31 = new XmlDocsMethodDescriptor("Scriban.Functions.HtmlFunctions", "Strip", new[] { "Scriban.TemplateContext", "System.String" });
        System.String docs31_returns = "The input string removed with any HTML tags";
        System.String docs31_summary = "Removes any HTML tags from the input string";
        XmlDocsStore.AddMethod(m31, new MethodXmlDocs(docs31_summary, docs31_returns, new Dictionary<string, string>{
            ["context"] = ")", 
            ["text"] = "The input string", 
        }));
        // Escape is registered three times: HtmlFunctions here, RegexFunctions (m59) and
        // StringFunctions (m65). Each takes one System.String, so only the declaring-type string
        // tells the descriptors apart.
        XmlDocsMethodDescriptor m32 = new XmlDocsMethodDescriptor("Scriban.Functions.HtmlFunctions", "Escape", new[] { "System.String" });
        System.String docs32_returns = "The input string removed with any HTML tags";
        System.String docs32_summary = "Escapes a HTML input string (replacing `&` by `&amp;`)";
        XmlDocsStore.AddMethod(m32, new MethodXmlDocs(docs32_summary, docs32_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // UrlEncode and UrlEscape (next) both take one String with the key text. They are kept
        // apart by name.
        XmlDocsMethodDescriptor m33 = new XmlDocsMethodDescriptor("Scriban.Functions.HtmlFunctions", "UrlEncode", new[] { "System.String" });
        System.String docs33_returns = "The input string url encoded";
        System.String docs33_summary = "Converts any URL-unsafe characters in a string into percent-encoded characters.";
        XmlDocsStore.AddMethod(m33, new MethodXmlDocs(docs33_summary, docs33_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // UrlEscape has the same single-String shape as UrlEncode, with its own summary and
        // returns text.
        XmlDocsMethodDescriptor m34 = new XmlDocsMethodDescriptor("Scriban.Functions.HtmlFunctions", "UrlEscape", new[] { "System.String" });
        System.String docs34_returns = "The input string url escaped";
        System.String docs34_summary = "Identifies all characters in a string that are not allowed in URLS, and replaces the characters with their escaped variants.";
        XmlDocsStore.AddMethod(m34, new MethodXmlDocs(docs34_summary, docs34_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // Abs takes Object rather than Double, along with the context and span. The math entries
        // are split: Ceil, Floor and Round record Double, while the arithmetic entries record
        // Object.
        XmlDocsMethodDescriptor m35 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "Abs", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Object" });
        System.String docs35_returns = "The absolute value of the input value";
        System.String docs35_summary = "Returns the absolute value of a specified number.";
        XmlDocsStore.AddMethod(m35, new MethodXmlDocs(docs35_summary, docs35_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["value"] = "The input value", 
        }));
        // Ceil takes one Double and no context, so its map has a single value key.
        XmlDocsMethodDescriptor m36 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "Ceil", new[] { "System.Double" });
        System.String docs36_returns = "The smallest integer greater than or equal to the specified number.";
        System.String docs36_summary = "Returns the smallest integer greater than or equal to the specified number.";
        XmlDocsStore.AddMethod(m36, new MethodXmlDocs(docs36_summary, docs36_returns, new Dictionary<string, string>{
            ["value"] = "The input value", 
        }));
        // Per the stored text, an integer divisor floors the result and converts it back to an
        // integer. With value 7 and divisor 2 the described result is 3; with divisor 2.0 it would
        // be 3.5. The value is typed Double and the divisor Object, which is what lets the
        // divisor's type decide.
        XmlDocsMethodDescriptor m37 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "DividedBy", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Double", "System.Object" });
        System.String docs37_returns = "The division of `value` by `divisor`.";
        System.String docs37_summary = "Divides the specified value by another value. If the divisor is an integer, the result will\n            be floor to and converted back to an integer.";
        XmlDocsStore.AddMethod(m37, new MethodXmlDocs(docs37_summary, docs37_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["value"] = "The input value", 
            ["divisor"] = "The divisor value", 
        }));
        // Floor has the same single-Double shape as Ceil.
        XmlDocsMethodDescriptor m38 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "Floor", new[] { "System.Double" });
        System.String docs38_returns = "The largest integer less than or equal to the specified number.";
        System.String docs38_summary = "Returns the largest integer less than or equal to the specified number.";
        XmlDocsStore.AddMethod(m38, new MethodXmlDocs(docs38_summary, docs38_returns, new Dictionary<string, string>{
            ["value"] = "The input value", 
        }));
        // MathFunctions.Format and ObjectFunctions.Format (m51) have identical type arrays:
        // context, span, Object, String, String. Only the declaring-type string keeps the two keys
        // distinct.
        XmlDocsMethodDescriptor m39 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "Format", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Object", "System.String", "System.String" });
        System.String docs39_returns = "The largest integer less than or equal to the specified number.";
        System.String docs39_summary = "Formats a number value with specified [.NET standard numeric format strings](https://docs.microsoft.com/en-us/dotnet/standard/base-types/standard-numeric-format-strings)";
        XmlDocsStore.AddMethod(m39, new MethodXmlDocs(docs39_summary, docs39_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["value"] = "The input value", 
            ["format"] = "The format string.", 
            ["culture"] = "is used", 
        }));
        // IsNumber takes one Object, so any value matches the recorded signature. The boolean
        // answer is described only in the returns text.
        XmlDocsMethodDescriptor m40 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "IsNumber", new[] { "System.Object" });
        System.String docs40_returns = "**true** if the input value is a number; otherwise false.";
        System.String docs40_summary = "Returns a boolean indicating if the input value is a number";
        XmlDocsStore.AddMethod(m40, new MethodXmlDocs(docs40_summary, docs40_returns, new Dictionary<string, string>{
            ["value"] = "The input value", 
        }));
        // Minus, Modulo, Plus and Times all record context, span, Object, Object. The four
        // descriptors differ only in method name.
        XmlDocsMethodDescriptor m41 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "Minus", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Object", "System.Object" });
        System.String docs41_returns = "The results of the subtraction: `value` - `with`";
        System.String docs41_summary = "Subtracts from the input value the `with` value";
        XmlDocsStore.AddMethod(m41, new MethodXmlDocs(docs41_summary, docs41_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["value"] = "The input value", 
            ["with"] = "The with value to subtract from `value`", 
        }));
        // Modulo uses the same map keys (value, with) as the other arithmetic entries. Only the
        // help text changes.
        XmlDocsMethodDescriptor m42 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "Modulo", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Object", "System.Object" });
        System.String docs42_returns = "The results of the modulo: `value` % `with`";
        System.String docs42_summary = "Performs the modulo of the input value with the `with` value";
        XmlDocsStore.AddMethod(m42, new MethodXmlDocs(docs42_summary, docs42_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["value"] = "The input value", 
            ["with"] = "The with value to module `value`", 
        }));
        // Plus follows the same four-parameter shape, with the same map keys.
        XmlDocsMethodDescriptor m43 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "Plus", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Object", "System.Object" });
        System.String docs43_returns = "The results of the addition: `value` + `with`";
        System.String docs43_summary = "Performs the addition of the input value with the `with` value";
        XmlDocsStore.AddMethod(m43, new MethodXmlDocs(docs43_summary, docs43_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["value"] = "The input value", 
            ["with"] = "The with value to add to`value`", 
        }));
        // Round records Double and Int32. The stored text gives precision a default of 0, so by
        // that text a value of 2.567 rounds to 3 with no precision, and to 2.57 with precision 2.
        XmlDocsMethodDescriptor m44 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "Round", new[] { "System.Double", "System.Int32" });
        System.String docs44_returns = "A value rounded to the nearest integer or to the specified number of fractional digits.";
        System.String docs44_summary = "Rounds a value to the nearest integer or to the specified number of fractional digits.";
        XmlDocsStore.AddMethod(m44, new MethodXmlDocs(docs44_summary, docs44_returns, new Dictionary<string, string>{
            ["value"] = "The input value", 
            ["precision"] = "The number of fractional digits in the return value. Default is 0.", 
        }));
        // Times is the last of the four arithmetic entries sharing one signature.
        XmlDocsMethodDescriptor m45 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "Times", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Object", "System.Object" });
        System.String docs45_returns = "The results of the multiplication: `value` * `with`";
        System.String docs45_summary = "Performs the multiplication of the input value with the `with` value";
        XmlDocsStore.AddMethod(m45, new MethodXmlDocs(docs45_summary, docs45_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["value"] = "The input value", 
            ["with"] = "The with value to multiply to`value`", 
        }));
        // Uuid gets null both for its parameter type array and for its parameter map, but it still
        // has summary and returns text.
        XmlDocsMethodDescriptor m46 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "Uuid", null);
        System.String docs46_returns = "The created UUID, ex. 2dc55d50-3f6c-446a-87d0-a5a4eed23269";
        System.String docs46_summary = "Creates a new UUID";
        XmlDocsStore.AddMethod(m46, new MethodXmlDocs(docs46_summary, docs46_returns, null));
        // Per the stored text, minValue is inclusive and maxValue exclusive. With 1 and 6 the
        // described results are 1 through 5. The two Int32 bounds come after context and span in
        // the type array.
        XmlDocsMethodDescriptor m47 = new XmlDocsMethodDescriptor("Scriban.Functions.MathFunctions", "Random", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Int32", "System.Int32" });
        System.String docs47_returns = "A random number greater or equal to minValue and less than maxValue";
        System.String docs47_summary = "Creates a random number";
        XmlDocsStore.AddMethod(m47, new MethodXmlDocs(docs47_summary, docs47_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["minValue"] = "The inclusive lower bound of the random number returned", 
            ["maxValue"] = "The exclusive upper bound of the random number returned. maxValue must be greater than or equal to minValue.", 
        }));
        // Per the stored text, a string of spaces is not treated as empty. So " " is returned as
        // is, while null or "" yields the default value.
        XmlDocsMethodDescriptor m48 = new XmlDocsMethodDescriptor("Scriban.Functions.ObjectFunctions", "Default", new[] { "System.Object", "System.Object" });
        System.String docs48_returns = "The `default` value is returned if the input `value` is null or an empty string \"\", otherwise it returns `value`";
        System.String docs48_summary = "The `default` value is returned if the input `value` is null or an empty string \"\". A string containing whitespace characters will not resolve to the default value.";
        XmlDocsStore.AddMethod(m48, new MethodXmlDocs(docs48_summary, docs48_returns, new Dictionary<string, string>{
            ["value"] = "The input value to check if it is null or an empty string.", 
            ["default"] = "The default value to return if the input `value` is null or an empty string.", 
        }));
        // Eval and EvalTemplate (next) share a type array (context, span, Object) and identical
        // parameter text. They differ in method name and in one word of the summary.
        XmlDocsMethodDescriptor m49 = new XmlDocsMethodDescriptor("Scriban.Functions.ObjectFunctions", "Eval", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Object" });
        System.String docs49_returns = "The evaluation of the input value.";
        System.String docs49_summary = "The evaluates a string as a scriban expression or evaluate the passed function or return the passed value.";
        XmlDocsStore.AddMethod(m49, new MethodXmlDocs(docs49_summary, docs49_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["value"] = "The input value, either a scriban template in a string, or an alias function or directly a value.", 
        }));
        // EvalTemplate has the same signature as Eval. Its separate entry exists because the
        // method name differs.
        XmlDocsMethodDescriptor m50 = new XmlDocsMethodDescriptor("Scriban.Functions.ObjectFunctions", "EvalTemplate", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Object" });
        System.String docs50_returns = "The evaluation of the input value.";
        System.String docs50_summary = "The evaluates a string as a scriban template or evaluate the passed function or return the passed value.";
        XmlDocsStore.AddMethod(m50, new MethodXmlDocs(docs50_summary, docs50_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["value"] = "The input value, either a scriban template in a string, or an alias function or directly a value.", 
        }));
        // The second Format entry. Its returns text is null, unlike the MathFunctions one. The
        // type array matches MathFunctions.Format exactly.
        XmlDocsMethodDescriptor m51 = new XmlDocsMethodDescriptor("Scriban.Functions.ObjectFunctions", "Format", new[] { "Scriban.TemplateContext", "Scriban.Parsing.SourceSpan", "System.Object", "System.String", "System.String" });
        System.String docs51_returns = null;
        System.String docs51_summary = "Formats an object using specified format.";
        XmlDocsStore.AddMethod(m51, new MethodXmlDocs(docs51_summary, docs51_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["span"] = "The source span", 
            ["value"] = "The input value", 
            ["format"] = "The format string.", 
            ["culture"] = "is used", 
        }));
        // A generic parameter type is written with braces and no space after the comma:
        // IDictionary{System.String,System.Object}. This is the XML-documentation form, not C#
        // generic syntax.
        XmlDocsMethodDescriptor m52 = new XmlDocsMethodDescriptor("Scriban.Functions.ObjectFunctions", "HasKey", new[] { "System.Collections.Generic.IDictionary{System.String,System.Object}", "System.String" });
        System.String docs52_returns = "**true** if the input object contains the member `key`; otherwise **false**";
        System.String docs52_summary = "Checks if the specified object as the member `key`";
        XmlDocsStore.AddMethod(m52, new MethodXmlDocs(docs52_summary, docs52_returns, new Dictionary<string, string>{
            ["value"] = "The input object.", 
            ["key"] = "The member name to check its existence.", 
        }));
        // HasValue has the same dictionary-and-key signature as HasKey. The two entries are told
        // apart by name.
        XmlDocsMethodDescriptor m53 = new XmlDocsMethodDescriptor("Scriban.Functions.ObjectFunctions", "HasValue", new[] { "System.Collections.Generic.IDictionary{System.String,System.Object}", "System.String" });
        System.String docs53_returns = "**true** if the input object contains the member `key` and has a value; otherwise **false**";
        System.String docs53_summary = "Checks if the specified object as a value for the member `key`";
        XmlDocsStore.AddMethod(m53, new MethodXmlDocs(docs53_summary, docs53_returns, new Dictionary<string, string>{
            ["value"] = "The input object.", 
            ["key"] = "The member name to check the existence of its value.", 
        }));
        // Keys and Values (m58) both record TemplateContext and Object, and both maps name context
        // and value.
        XmlDocsMethodDescriptor m54 = new XmlDocsMethodDescriptor("Scriban.Functions.ObjectFunctions", "Keys", new[] { "Scriban.TemplateContext", "System.Object" });
        System.String docs54_returns = "A list with the member names/key of the input object";
        System.String docs54_summary = "Gets the members/keys of the specified value object.";
        XmlDocsStore.AddMethod(m54, new MethodXmlDocs(docs54_summary, docs54_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["value"] = "The input object.", 
        }));
        // The summary lists three cases, one per line, with \n and leading spaces kept. A renderer
        // sees them as markdown list items.
        XmlDocsMethodDescriptor m55 = new XmlDocsMethodDescriptor("Scriban.Functions.ObjectFunctions", "Size", new[] { "System.Object" });
        System.String docs55_returns = "The size of the input object.";
        System.String docs55_summary = "Returns the size of the input object.\n            - If the input object is a string, it will return the length\n            - If the input is a list, it will return the number of elements\n            - If the input is an object, it will return the number of members";
        XmlDocsStore.AddMethod(m55, new MethodXmlDocs(docs55_summary, docs55_returns, new Dictionary<string, string>{
            ["value"] = "The input object.", 
        }));
        // Typeof takes only Object, while Kind next takes a context as well. Their texts list
        // different sets of type names.
        XmlDocsMethodDescriptor m56 = new XmlDocsMethodDescriptor("Scriban.Functions.ObjectFunctions", "Typeof", new[] { "System.Object" });
        System.String docs56_returns = null;
        System.String docs56_summary = "Returns string representing the type of the input object. The type can be `string`, `boolean`, `number`, `array`, `iterator` and `object`";
        XmlDocsStore.AddMethod(m56, new MethodXmlDocs(docs56_summary, docs56_returns, new Dictionary<string, string>{
            ["value"] = "The input object.", 
        }));
        // Kind's type array starts with TemplateContext, but its map names only value. A parameter
        // map does not have to cover every type listed in the descriptor.
        XmlDocsMethodDescriptor m57 = new XmlDocsMethodDescriptor("Scriban.Functions.ObjectFunctions", "Kind", new[] { "Scriban.TemplateContext", "System.Object" });
        System.String docs57_returns = null;
        System.String docs57_summary = "Returns string representing the type of the input object. The type can be `string`, `bool`, `byte`, `sbyte`, `ushort`, `short`, `uint`, `int`,\n             `ulong`, `long`, `float`, `double`, `decimal`, `bigint`, `enum`, `range`, `array`, `function` and `object`";
        XmlDocsStore.AddMethod(m57, new MethodXmlDocs(docs57_summary, docs57_returns, new Dictionary<string, string>{
            ["value"] = "The input object.", 
        }));
        // Values mirrors Keys in signature and map keys. The help texts differ.
        XmlDocsMethodDescriptor m58 = new XmlDocsMethodDescriptor("Scriban.Functions.ObjectFunctions", "Values", new[] { "Scriban.TemplateContext", "System.Object" });
        System.String docs58_returns = "A list with the member values of the input object";
        System.String docs58_summary = "Gets the member's values of the specified value object.";
        XmlDocsStore.AddMethod(m58, new MethodXmlDocs(docs58_summary, docs58_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["value"] = "The input object.", 
        }));
        // RegexFunctions.Escape names its one String parameter pattern, while the other two Escape
        // entries name it text. Map keys follow each overload's own parameter name.
        XmlDocsMethodDescriptor m59 = new XmlDocsMethodDescriptor("Scriban.Functions.RegexFunctions", "Escape", new[] { "System.String" });
        System.String docs59_returns = "A string of characters with metacharacters converted to their escaped form.";
        System.String docs59_summary = "Escapes a minimal set of characters (`\\`, `*`, `+`, `?`, `|`, `{`, `[`, `(`,`)`, `^`, `$`,`.`, `#`, and white space)\n            by replacing them with their escape codes.\n            This instructs the regular expression engine to interpret these characters literally rather than as metacharacters.";
        XmlDocsStore.AddMethod(m59, new MethodXmlDocs(docs59_summary, docs59_returns, new Dictionary<string, string>{
            ["pattern"] = "The input string that contains the text to convert.", 
        }));
        // Match, Matches, Replace and Split each store the same options help as a separate
        // literal. Editing one entry's options text leaves the other three unchanged.
        XmlDocsMethodDescriptor m60 = new XmlDocsMethodDescriptor("Scriban.Functions.RegexFunctions", "Match", new[] { "Scriban.TemplateContext", "System.String", "System.String", "System.String" });
        System.String docs60_returns = "An array that contains all the match groups. The first group contains the entire match. The other elements contain regex matched groups `(..)`. An empty array returned means no match.";
        System.String docs60_summary = "Searches an input string for a substring that matches a regular expression pattern and returns an array with the match occurences.";
        XmlDocsStore.AddMethod(m60, new MethodXmlDocs(docs60_summary, docs60_returns, new Dictionary<string, string>{
            ["context"] = "The template context (to fetch the timeout configuration)", 
            ["text"] = "The string to search for a match.", 
            ["pattern"] = "The regular expression pattern to match.", 
            ["options"] = "A string with regex options, that can contain the following option characters (default is `null`):\n            - `i`: Specifies case-insensitive matching.\n            - `m`: Multiline mode. Changes the meaning of `^` and `$` so they match at the beginning and end, respectively, of any line, and not just the beginning and end of the entire string.\n            - `s`: Specifies single-line mode. Changes the meaning of the dot `.` so it matches every character (instead of every character except `\\n`).\n            - `x`: Eliminates unescaped white space from the pattern and enables comments marked with `#`.", 
        }));
        // Matches has the same four-parameter shape as Match: context, then text, pattern and
        // options as strings.
        XmlDocsMethodDescriptor m61 = new XmlDocsMethodDescriptor("Scriban.Functions.RegexFunctions", "Matches", new[] { "Scriban.TemplateContext", "System.String", "System.String", "System.String" });
        System.String docs61_returns = "An array of matches that contains all the match groups. The first group contains the entire match. The other elements contain regex matched groups `(..)`. An empty array returned means no match.";
        System.String docs61_summary = "Searches an input string for multiple substrings that matches a regular expression pattern and returns an array with the match occurences.";
        XmlDocsStore.AddMethod(m61, new MethodXmlDocs(docs61_summary, docs61_returns, new Dictionary<string, string>{
            ["context"] = "The template context (to fetch the timeout configuration)", 
            ["text"] = "The string to search for a match.", 
            ["pattern"] = "The regular expression pattern to match.", 
            ["options"] = "A string with regex options, that can contain the following option characters (default is `null`):\n            - `i`: Specifies case-insensitive matching.\n            - `m`: Multiline mode. Changes the meaning of `^` and `$` so they match at the beginning and end, respectively, of any line, and not just the beginning and end of the entire string.\n            - `s`: Specifies single-line mode. Changes the meaning of the dot `.` so it matches every character (instead of every character except `\\n`).\n            - `x`: Eliminates unescaped white space from the pattern and enables comments marked with `#`.", 
        }));
        // Replace adds one more String for the replacement, giving five types. The map places the
        // options key last, after replace.
        XmlDocsMethodDescriptor m62 = new XmlDocsMethodDescriptor("Scriban.Functions.RegexFunctions", "Replace", new[] { "Scriban.TemplateContext", "System.String", "System.String", "System.String", "System.String" });
        System.String docs62_returns = "A new string that is identical to the input string, except that the replacement string takes the place of each matched string. If pattern is not matched in the current instance, the method returns the current instance unchanged.";
        System.String docs62_summary = "In a specified input string, replaces strings that match a regular expression pattern with a specified replacement string.";
        XmlDocsStore.AddMethod(m62, new MethodXmlDocs(docs62_summary, docs62_returns, new Dictionary<string, string>{
            ["context"] = "The template context (to fetch the timeout configuration)", 
            ["text"] = "The string to search for a match.", 
            ["pattern"] = "The regular expression pattern to match.", 
            ["replace"] = "The replacement string.", 
            ["options"] = "A string with regex options, that can contain the following option characters (default is `null`):\n            - `i`: Specifies case-insensitive matching.\n            - `m`: Multiline mode. Changes the meaning of `^` and `$` so they match at the beginning and end, respectively, of any line, and not just the beginning and end of the entire string.\n            - `s`: Specifies single-line mode. Changes the meaning of the dot `.` so it matches every character (instead of every character except `\\n`).\n            - `x`: Eliminates unescaped white space from the pattern and enables comments marked with `#`.", 
        }));
        // RegexFunctions.Split takes context plus three strings. StringFunctions.Split (m89) takes
        // two strings and is a separate key.
        XmlDocsMethodDescriptor m63 = new XmlDocsMethodDescriptor("Scriban.Functions.RegexFunctions", "Split", new[] { "Scriban.TemplateContext", "System.String", "System.String", "System.String" });
        System.String docs63_returns = "A string array.";
        System.String docs63_summary = "Splits an input string into an array of substrings at the positions defined by a regular expression match.";
        XmlDocsStore.AddMethod(m63, new MethodXmlDocs(docs63_summary, docs63_returns, new Dictionary<string, string>{
            ["context"] = "The template context (to fetch the timeout configuration)", 
            ["text"] = "The string to split.", 
            ["pattern"] = "The regular expression pattern to match.", 
            ["options"] = "A string with regex options, that can contain the following option characters (default is `null`):\n            - `i`: Specifies case-insensitive matching.\n            - `m`: Multiline mode. Changes the meaning of `^` and `$` so they match at the beginning and end, respectively, of any line, and not just the beginning and end of the entire string.\n            - `s`: Specifies single-line mode. Changes the meaning of the dot `.` so it matches every character (instead of every character except `\\n`).\n            - `x`: Eliminates unescaped white space from the pattern and enables comments marked with `#`.", 
        }));
        // Unescape has the same single-String shape and the same pattern key as
        // RegexFunctions.Escape.
        XmlDocsMethodDescriptor m64 = new XmlDocsMethodDescriptor("Scriban.Functions.RegexFunctions", "Unescape", new[] { "System.String" });
        System.String docs64_returns = "A string of characters with any escaped characters converted to their unescaped form.";
        System.String docs64_summary = "Converts any escaped characters in the input string.";
        XmlDocsStore.AddMethod(m64, new MethodXmlDocs(docs64_summary, docs64_returns, new Dictionary<string, string>{
            ["pattern"] = "The input string containing the text to convert.", 
        }));
        XmlDocsMethodDescriptor m65 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Escape", new[] { "System.String" });
        System.String docs65_returns = "The two strings concatenated";
        System.String docs65_summary = "Escapes a string with escape characters.";
        XmlDocsStore.AddMethod(m65, new MethodXmlDocs(docs65_summary, docs65_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // Append records two strings, with the map keys text and with.
        XmlDocsMethodDescriptor m66 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Append", new[] { "System.String", "System.String" });
        System.String docs66_returns = "The two strings concatenated";
        System.String docs66_summary = "Concatenates two strings";
        XmlDocsStore.AddMethod(m66, new MethodXmlDocs(docs66_summary, docs66_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["with"] = "The text to append", 
        }));
        // Method-name strings must match the declared name exactly, including case. Capitalize
        // here and Capitalizewords next differ by more than a suffix only in that the second is a
        // longer name.
        XmlDocsMethodDescriptor m67 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Capitalize", new[] { "System.String" });
        System.String docs67_returns = "The capitalized input string";
        System.String docs67_summary = "Converts the first character of the passed string to a upper case character.";
        XmlDocsStore.AddMethod(m67, new MethodXmlDocs(docs67_summary, docs67_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // The name is kept as written, Capitalizewords with a lowercase w. A key built with
        // different casing would be a different string.
        XmlDocsMethodDescriptor m68 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Capitalizewords", new[] { "System.String" });
        System.String docs68_returns = "The capitalized input string";
        System.String docs68_summary = "Converts the first character of each word in the passed string to a upper case character.";
        XmlDocsStore.AddMethod(m68, new MethodXmlDocs(docs68_summary, docs68_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // StringFunctions.Contains takes two strings. It is a separate key from
        // ArrayFunctions.Contains because both the type and the parameter types differ.
        XmlDocsMethodDescriptor m69 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Contains", new[] { "System.String", "System.String" });
        System.String docs69_returns = "`true` if `text` contains the string `value`";
        System.String docs69_summary = "Returns a boolean indicating whether the input string contains the specified string `value`.";
        XmlDocsStore.AddMethod(m69, new MethodXmlDocs(docs69_summary, docs69_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["value"] = "The string to look for", 
        }));
        // Empty and Whitespace (next) share a signature. Per their texts, Whitespace is the
        // broader check: " " is not empty but counts as whitespace.
        XmlDocsMethodDescriptor m70 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Empty", new[] { "System.String" });
        System.String docs70_returns = "`true` if `text` is an empty string";
        System.String docs70_summary = "Returns a boolean indicating whether the input string is an empty string.";
        XmlDocsStore.AddMethod(m70, new MethodXmlDocs(docs70_summary, docs70_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        XmlDocsMethodDescriptor m71 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Whitespace", new[] { "System.String" });
        System.String docs71_returns = "`true` if `text` is empty string or contains only whitespace characters";
        System.String docs71_summary = "Returns a boolean indicating whether the input string is empty or contains only whitespace characters.";
        XmlDocsStore.AddMethod(m71, new MethodXmlDocs(docs71_summary, docs71_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // Downcase has one String parameter and one map key.
        XmlDocsMethodDescriptor m72 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Downcase", new[] { "System.String" });
        System.String docs72_returns = "The input string lower case";
        System.String docs72_summary = "Converts the string to lower case.";
        XmlDocsStore.AddMethod(m72, new MethodXmlDocs(docs72_summary, docs72_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // EndsWith uses the same two-string shape, with the keys text and value, as StartsWith
        // (m90) and Contains (m69).
        XmlDocsMethodDescriptor m73 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "EndsWith", new[] { "System.String", "System.String" });
        System.String docs73_returns = "`true` if `text` ends with the specified string `value`";
        System.String docs73_summary = "Returns a boolean indicating whether the input string ends with the specified string `value`.";
        XmlDocsStore.AddMethod(m73, new MethodXmlDocs(docs73_summary, docs73_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["value"] = "The string to look for", 
        }));
        // EqualsIgnoreCase uses the same two-string shape. Its value key is described as the
        // string to compare.
        XmlDocsMethodDescriptor m74 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "EqualsIgnoreCase", new[] { "System.String", "System.String" });
        System.String docs74_returns = "`true` if `text` is equal to string `value`, ignoring case";
        System.String docs74_summary = "Returns a boolean indicating whether the input string is equal to specified string 'value'. Comparison is case insensitive.";
        XmlDocsStore.AddMethod(m74, new MethodXmlDocs(docs74_summary, docs74_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["value"] = "The string to compare", 
        }));
        // Handleize takes one String. Its returns text is a single short phrase.
        XmlDocsMethodDescriptor m75 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Handleize", new[] { "System.String" });
        System.String docs75_returns = "A url handle";
        System.String docs75_summary = "Returns a url handle from the input string.";
        XmlDocsStore.AddMethod(m75, new MethodXmlDocs(docs75_summary, docs75_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // Literal takes one String, with text as the only key.
        XmlDocsMethodDescriptor m76 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Literal", new[] { "System.String" });
        System.String docs76_returns = "The literal of a string.";
        System.String docs76_summary = "Return a string literal enclosed with double quotes of the input string.";
        XmlDocsStore.AddMethod(m76, new MethodXmlDocs(docs76_summary, docs76_returns, new Dictionary<string, string>{
            ["text"] = "The string to return a literal from.", 
        }));
        // LStrip, RStrip and Strip each take one String. Only the method names and texts differ.
        XmlDocsMethodDescriptor m77 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "LStrip", new[] { "System.String" });
        System.String docs77_returns = "The input string without any left whitespace characters";
        System.String docs77_summary = "Removes any whitespace characters on the **left** side of the input string.";
        XmlDocsStore.AddMethod(m77, new MethodXmlDocs(docs77_summary, docs77_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // Pluralize records System.Int32 followed by two strings. Per the parameter text, number 1
        // selects the singular string and any other value, including 0, selects the plural one.
        XmlDocsMethodDescriptor m78 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Pluralize", new[] { "System.Int32", "System.String", "System.String" });
        System.String docs78_returns = "The singular or plural string based on number";
        System.String docs78_summary = "Outputs the singular or plural version of a string based on the value of a number.";
        XmlDocsStore.AddMethod(m78, new MethodXmlDocs(docs78_summary, docs78_returns, new Dictionary<string, string>{
            ["number"] = "The number to check", 
            ["singular"] = "The singular string to return if number is == 1", 
            ["plural"] = "The plural string to return if number is != 1", 
        }));
        // Prepend's second parameter is named by, not with as in Append. Each map key follows its
        // own method's parameter name.
        XmlDocsMethodDescriptor m79 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Prepend", new[] { "System.String", "System.String" });
        System.String docs79_returns = "The two strings concatenated";
        System.String docs79_summary = "Concatenates two strings by placing the `by` string in from of the `text` string";
        XmlDocsStore.AddMethod(m79, new MethodXmlDocs(docs79_summary, docs79_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["by"] = "The string to prepend to `text`", 
        }));
        // Remove, RemoveFirst and RemoveLast all record two strings, with the keys text and
        // remove. They are told apart only by method name.
        XmlDocsMethodDescriptor m80 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Remove", new[] { "System.String", "System.String" });
        System.String docs80_returns = "The input string with the all occurence of a substring removed";
        System.String docs80_summary = "Removes all occurrences of a substring from a string.";
        XmlDocsStore.AddMethod(m80, new MethodXmlDocs(docs80_summary, docs80_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["remove"] = "The substring to remove from the `text` string", 
        }));
        // RemoveFirst has the same signature as Remove. Only the name and texts change.
        XmlDocsMethodDescriptor m81 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "RemoveFirst", new[] { "System.String", "System.String" });
        System.String docs81_returns = "The input string with the first occurence of a substring removed";
        System.String docs81_summary = "Removes the first occurrence of a substring from a string.";
        XmlDocsStore.AddMethod(m81, new MethodXmlDocs(docs81_summary, docs81_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["remove"] = "The first occurence of substring to remove from the `text` string", 
        }));
        // RemoveLast is the third entry with this two-string signature.
        XmlDocsMethodDescriptor m82 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "RemoveLast", new[] { "System.String", "System.String" });
        System.String docs82_returns = "The input string with the first occurence of a substring removed";
        System.String docs82_summary = "Removes the last occurrence of a substring from a string.";
        XmlDocsStore.AddMethod(m82, new MethodXmlDocs(docs82_summary, docs82_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["remove"] = "The last occurence of substring to remove from the `text` string", 
        }));
        // Replace takes three strings. ReplaceFirst next adds a System.Boolean, so the two differ
        // in both name and arity.
        XmlDocsMethodDescriptor m83 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Replace", new[] { "System.String", "System.String", "System.String" });
        System.String docs83_returns = "The input string replaced";
        System.String docs83_summary = "Replaces all occurrences of a string with a substring.";
        XmlDocsStore.AddMethod(m83, new MethodXmlDocs(docs83_summary, docs83_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["match"] = "The substring to find in the `text` string", 
            ["replace"] = "The substring used to replace the string matched by `match` in the input `text`", 
        }));
        // The fourth type, System.Boolean, matches the map key fromEnd. A bool is recorded by its
        // framework name, not the keyword.
        XmlDocsMethodDescriptor m84 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "ReplaceFirst", new[] { "System.String", "System.String", "System.String", "System.Boolean" });
        System.String docs84_returns = "The input string replaced";
        System.String docs84_summary = "Replaces the first occurrence of a string with a substring.";
        XmlDocsStore.AddMethod(m84, new MethodXmlDocs(docs84_summary, docs84_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["match"] = "The substring to find in the `text` string", 
            ["replace"] = "The substring used to replace the string matched by `match` in the input `text`", 
            ["fromEnd"] = "if true start match from end", 
        }));
        XmlDocsMethodDescriptor m85 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "RStrip", new[] { "System.String" });
        System.String docs85_returns = "The input string without any left whitespace characters";
        System.String docs85_summary = "Removes any whitespace characters on the **right** side of the input string.";
        XmlDocsStore.AddMethod(m85, new MethodXmlDocs(docs85_summary, docs85_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // StringFunctions.Size takes String. The length it describes is counted in characters, per
        // its summary.
        XmlDocsMethodDescriptor m86 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Size", new[] { "System.String" });
        System.String docs86_returns = "The length of the input string";
        System.String docs86_summary = "Returns the number of characters from the input string";
        XmlDocsStore.AddMethod(m86, new MethodXmlDocs(docs86_summary, docs86_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // A nullable int is written System.Nullable{System.Int32}. Per the stored text, a length
        // of 0 returns the rest of the string, so slicing "hello" from 1 with no length is
        // described as "ello".
        XmlDocsMethodDescriptor m87 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Slice", new[] { "System.String", "System.Int32", "System.Nullable{System.Int32}" });
        System.String docs87_returns = "The input string sliced";
        System.String docs87_summary = "The slice returns a substring, starting at the specified index. An optional second parameter can be passed to specify the length of the substring.\n            If no second parameter is given, a substring with the remaining characters will be returned.";
        XmlDocsStore.AddMethod(m87, new MethodXmlDocs(docs87_summary, docs87_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["start"] = "The starting index character where the slice should start from the input `text` string", 
            ["length"] = "The number of character. Default is 0, meaning that the remaining of the string will be returned.", 
        }));
        // Slice1 is a separate method name whose length is Int32, not nullable. Per its text, the
        // default length 1 means that slicing "hello" from 1 is described as returning "e".
        XmlDocsMethodDescriptor m88 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Slice1", new[] { "System.String", "System.Int32", "System.Int32" });
        System.String docs88_returns = "The input string sliced";
        System.String docs88_summary = "The slice returns a substring, starting at the specified index. An optional second parameter can be passed to specify the length of the substring.\n            If no second parameter is given, a substring with the first character will be returned.";
        XmlDocsStore.AddMethod(m88, new MethodXmlDocs(docs88_summary, docs88_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["start"] = "The starting index character where the slice should start from the input `text` string", 
            ["length"] = "The number of character. Default is 1, meaning that only the first character at `start` position will be returned.", 
        }));
        // StringFunctions.Split splits on a plain substring key, match. RegexFunctions.Split
        // splits on a pattern and takes a context.
        XmlDocsMethodDescriptor m89 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Split", new[] { "System.String", "System.String" });
        System.String docs89_returns = "An enumeration of the substrings";
        System.String docs89_summary = "The `split` function takes on a substring as a parameter.\n            The substring is used as a delimiter to divide a string into an array. You can output different parts of an array using `array` functions.";
        XmlDocsStore.AddMethod(m89, new MethodXmlDocs(docs89_summary, docs89_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["match"] = "The string used to split the input `text` string", 
        }));
        // StartsWith has the same two-string shape as EndsWith.
        XmlDocsMethodDescriptor m90 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "StartsWith", new[] { "System.String", "System.String" });
        System.String docs90_returns = "`true` if `text` starts with the specified string `value`";
        System.String docs90_summary = "Returns a boolean indicating whether the input string starts with the specified string `value`.";
        XmlDocsStore.AddMethod(m90, new MethodXmlDocs(docs90_summary, docs90_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["value"] = "The string to look for", 
        }));
        // StringFunctions.Strip takes only a String, unlike HtmlFunctions.Strip, which adds a
        // context.
        XmlDocsMethodDescriptor m91 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Strip", new[] { "System.String" });
        System.String docs91_returns = "The input string without any left and right whitespace characters";
        System.String docs91_summary = "Removes any whitespace characters on the **left** and **right** side of the input string.";
        XmlDocsStore.AddMethod(m91, new MethodXmlDocs(docs91_summary, docs91_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // StripNewlines has one String parameter and one map key.
        XmlDocsMethodDescriptor m92 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "StripNewlines", new[] { "System.String" });
        System.String docs92_returns = "The input string without any breaks/newlines characters";
        System.String docs92_summary = "Removes any line breaks/newlines from a string.";
        XmlDocsStore.AddMethod(m92, new MethodXmlDocs(docs92_summary, docs92_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        XmlDocsMethodDescriptor m93 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "ToInt", new[] { "Scriban.TemplateContext", "System.String" });
        System.String docs93_returns = "A 32 bit integer or null if conversion failed";
        System.String docs93_summary = "Converts a string to an integer";
        XmlDocsStore.AddMethod(m93, new MethodXmlDocs(docs93_summary, docs93_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["text"] = "The input string", 
        }));
        // ToLong has the same signature as ToInt. Only the described result width changes, to
        // 64-bit.
        XmlDocsMethodDescriptor m94 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "ToLong", new[] { "Scriban.TemplateContext", "System.String" });
        System.String docs94_returns = "A 64 bit integer or null if conversion failed";
        System.String docs94_summary = "Converts a string to a long 64 bit integer";
        XmlDocsStore.AddMethod(m94, new MethodXmlDocs(docs94_summary, docs94_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["text"] = "The input string", 
        }));
        // ToFloat follows the same signature, with a 32-bit float result per its text.
        XmlDocsMethodDescriptor m95 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "ToFloat", new[] { "Scriban.TemplateContext", "System.String" });
        System.String docs95_returns = "A 32 bit float or null if conversion failed";
        System.String docs95_summary = "Converts a string to a float";
        XmlDocsStore.AddMethod(m95, new MethodXmlDocs(docs95_summary, docs95_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["text"] = "The input string", 
        }));
        XmlDocsMethodDescriptor m96 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "ToDouble", new[] { "Scriban.TemplateContext", "System.String" });
        System.String docs96_returns = "A 64 bit float or null if conversion failed";
        System.String docs96_summary = "Converts a string to a double";
        XmlDocsStore.AddMethod(m96, new MethodXmlDocs(docs96_summary, docs96_returns, new Dictionary<string, string>{
            ["context"] = "The template context", 
            ["text"] = "The input string", 
        }));
        // Per the stored text, the ellipsis counts toward length. With length 10 and the ellipsis
        // "...", at most 7 characters of the input are described as kept before it.
        XmlDocsMethodDescriptor m97 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Truncate", new[] { "System.String", "System.Int32", "System.String" });
        System.String docs97_returns = "The truncated input string";
        System.String docs97_summary = "Truncates a string down to the number of characters passed as the first parameter.\n            An ellipsis (...) is appended to the truncated string and is included in the character count";
        XmlDocsStore.AddMethod(m97, new MethodXmlDocs(docs97_summary, docs97_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["length"] = "The maximum length of the output string, including the length of the `ellipsis`", 
            ["ellipsis"] = "The ellipsis to append to the end of the truncated string", 
        }));
        // Truncatewords counts words rather than characters. Its Int32 parameter key is count, not
        // length as in Truncate.
        XmlDocsMethodDescriptor m98 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Truncatewords", new[] { "System.String", "System.Int32", "System.String" });
        System.String docs98_returns = "The truncated input string";
        System.String docs98_summary = "Truncates a string down to the number of words passed as the first parameter.\n            An ellipsis (...) is appended to the truncated string.";
        XmlDocsStore.AddMethod(m98, new MethodXmlDocs(docs98_summary, docs98_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["count"] = "The number of words to keep from the input `text` string before appending the `ellipsis`", 
            ["ellipsis"] = "The ellipsis to append to the end of the truncated string", 
        }));
        // Upcase is the counterpart of Downcase, with the same one-String shape.
        XmlDocsMethodDescriptor m99 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Upcase", new[] { "System.String" });
        System.String docs99_returns = "The input string upper case";
        System.String docs99_summary = "Converts the string to uppercase";
        XmlDocsStore.AddMethod(m99, new MethodXmlDocs(docs99_summary, docs99_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // Md5, Sha1 and Sha256 each take one String, keyed text. The three entries differ in name
        // and text only.
        XmlDocsMethodDescriptor m100 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Md5", new[] { "System.String" });
        System.String docs100_returns = "The `md5` hash of the input string";
        System.String docs100_summary = "Computes the `md5` hash of the input string";
        XmlDocsStore.AddMethod(m100, new MethodXmlDocs(docs100_summary, docs100_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // Sha1 has the same single-String shape as Md5.
        XmlDocsMethodDescriptor m101 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Sha1", new[] { "System.String" });
        System.String docs101_returns = "The `sha1` hash of the input string";
        System.String docs101_summary = "Computes the `sha1` hash of the input string";
        XmlDocsStore.AddMethod(m101, new MethodXmlDocs(docs101_summary, docs101_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // Sha256 has the same single-String shape again.
        XmlDocsMethodDescriptor m102 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Sha256", new[] { "System.String" });
        System.String docs102_returns = "The `sha256` hash of the input string";
        System.String docs102_summary = "Computes the `sha256` hash of the input string";
        XmlDocsStore.AddMethod(m102, new MethodXmlDocs(docs102_summary, docs102_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
        }));
        // HmacSha1 and HmacSha256 take two strings. The second is keyed secretKey, which is only
        // the parameter name stored as help text.
        XmlDocsMethodDescriptor m103 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "HmacSha1", new[] { "System.String", "System.String" });
        System.String docs103_returns = "The `SHA-1` hash of the input string using a hash message authentication code (HMAC)";
        System.String docs103_summary = "Converts a string into a SHA-1 hash using a hash message authentication code (HMAC). Pass the secret key for the message as a parameter to the function.";
        XmlDocsStore.AddMethod(m103, new MethodXmlDocs(docs103_summary, docs103_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["secretKey"] = "The secret key", 
        }));
        // HmacSha256 has the same two-string signature as HmacSha1.
        XmlDocsMethodDescriptor m104 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "HmacSha256", new[] { "System.String", "System.String" });
        System.String docs104_returns = "The `SHA-256` hash of the input string using a hash message authentication code (HMAC)";
        System.String docs104_summary = "Converts a string into a SHA-256 hash using a hash message authentication code (HMAC). Pass the secret key for the message as a parameter to the function.";
        XmlDocsStore.AddMethod(m104, new MethodXmlDocs(docs104_summary, docs104_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["secretKey"] = "The secret key", 
        }));
        // PadLeft records String and Int32, keyed width. Per the text, padding "ab" to width 5 is
        // described as giving three leading spaces followed by "ab".
        XmlDocsMethodDescriptor m105 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "PadLeft", new[] { "System.String", "System.Int32" });
        System.String docs105_returns = "The input string padded";
        System.String docs105_summary = "Pads a string with leading spaces to a specified total length.";
        XmlDocsStore.AddMethod(m105, new MethodXmlDocs(docs105_summary, docs105_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["width"] = "The number of characters in the resulting string", 
        }));
        // PadRight has the same signature as PadLeft, with the spaces described as trailing.
        XmlDocsMethodDescriptor m106 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "PadRight", new[] { "System.String", "System.Int32" });
        System.String docs106_returns = "The input string padded";
        System.String docs106_summary = "Pads a string with trailing spaces to a specified total length.";
        XmlDocsStore.AddMethod(m106, new MethodXmlDocs(docs106_summary, docs106_returns, new Dictionary<string, string>{
            ["text"] = "The input string", 
            ["width"] = "The number of characters in the resulting string", 
        }));
        // Base64Encode takes one String. Its summary states UTF-8 as the character encoding.
        XmlDocsMethodDescriptor m107 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Base64Encode", new[] { "System.String" });
        System.String docs107_returns = "The encoded string";
        System.String docs107_summary = "Encodes a string to its Base64 representation.\n            Its character encoded will be UTF-8.";
        XmlDocsStore.AddMethod(m107, new MethodXmlDocs(docs107_summary, docs107_returns, new Dictionary<string, string>{
            ["text"] = "The string to encode", 
        }));
        // Base64Decode mirrors Base64Encode in signature and in its single key.
        XmlDocsMethodDescriptor m108 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "Base64Decode", new[] { "System.String" });
        System.String docs108_returns = "The decoded string";
        System.String docs108_summary = "Decodes a Base64-encoded string to a byte array.\n            The encoding of the bytes is assumed to be UTF-8.";
        XmlDocsStore.AddMethod(m108, new MethodXmlDocs(docs108_summary, docs108_returns, new Dictionary<string, string>{
            ["text"] = "The string to decode", 
        }));
        // IndexOf records two nullable Int32 parameters for the start position and count, then a
        // String naming the comparison. Per the returns text, an empty search with startIndex 3 is
        // described as returning 3, and as returning 0 when no startIndex is given.
        XmlDocsMethodDescriptor m109 = new XmlDocsMethodDescriptor("Scriban.Functions.StringFunctions", "IndexOf", new[] { "System.String", "System.String", "System.Nullable{System.Int32}", "System.Nullable{System.Int32}", "System.String" });
        System.String docs109_returns = "The zero-based index position of the `search` parameter from the start of `text`\n            if `search` is found, or -1 if it is not. If value is `Empty`,\n            the return value is `startIndex` (if `startIndex` is not provided, the return value would be zero).";
        System.String docs109_summary = "Reports the zero-based index of the first occurrence of the specified string in this instance.\n            The search starts at a specified character position and examines a specified number of character positions.";
        XmlDocsStore.AddMethod(m109, new MethodXmlDocs(docs109_summary, docs109_returns, new Dictionary<string, string>{
            ["text"] = "The string to search", 
            ["search"] = "The string to find the index of.", 
            ["startIndex"] = ".", 
            ["count"] = ", all character positions will be considered.", 
            ["stringComparison"] = "Allowed values are one of the following:\n                'CurrentCulture', 'CurrentCultureIgnoreCase', 'InvariantCulture', 'InvariantCultureIgnoreCase', 'Ordinal', 'OrdinalIgnoreCase'", 
        }));
        // The TimeSpan From* entries each take one System.Double, so fractional amounts such as
        // 1.5 days fit the recorded signature.
        XmlDocsMethodDescriptor m110 = new XmlDocsMethodDescriptor("Scriban.Functions.TimeSpanFunctions", "FromDays", new[] { "System.Double" });
        System.String docs110_returns = "A timespan object";
        System.String docs110_summary = "Returns a timespan object that represents a `days` interval";
        XmlDocsStore.AddMethod(m110, new MethodXmlDocs(docs110_summary, docs110_returns, new Dictionary<string, string>{
            ["days"] = "The days.", 
        }));
        // FromHours has the same single-Double shape, keyed hours.
        XmlDocsMethodDescriptor m111 = new XmlDocsMethodDescriptor("Scriban.Functions.TimeSpanFunctions", "FromHours", new[] { "System.Double" });
        System.String docs111_returns = "A timespan object";
        System.String docs111_summary = "Returns a timespan object that represents a `hours` interval";
        XmlDocsStore.AddMethod(m111, new MethodXmlDocs(docs111_summary, docs111_returns, new Dictionary<string, string>{
            ["hours"] = "The hours.", 
        }));
        // FromMinutes has the same shape, keyed minutes.
        XmlDocsMethodDescriptor m112 = new XmlDocsMethodDescriptor("Scriban.Functions.TimeSpanFunctions", "FromMinutes", new[] { "System.Double" });
        System.String docs112_returns = "A timespan object";
        System.String docs112_summary = "Returns a timespan object that represents a `minutes` interval";
        XmlDocsStore.AddMethod(m112, new MethodXmlDocs(docs112_summary, docs112_returns, new Dictionary<string, string>{
            ["minutes"] = "The minutes.", 
        }));
        // FromSeconds has the same shape, keyed seconds.
        XmlDocsMethodDescriptor m113 = new XmlDocsMethodDescriptor("Scriban.Functions.TimeSpanFunctions", "FromSeconds", new[] { "System.Double" });
        System.String docs113_returns = "A timespan object";
        System.String docs113_summary = "Returns a timespan object that represents a `seconds` interval";
        XmlDocsStore.AddMethod(m113, new MethodXmlDocs(docs113_summary, docs113_returns, new Dictionary<string, string>{
            ["seconds"] = "The seconds.", 
        }));
        // The map key is millis, matching AddMilliseconds above rather than the method name.
        XmlDocsMethodDescriptor m114 = new XmlDocsMethodDescriptor("Scriban.Functions.TimeSpanFunctions", "FromMilliseconds", new[] { "System.Double" });
        System.String docs114_returns = "A timespan object";
        System.String docs114_summary = "Returns a timespan object that represents a `milliseconds` interval";
        XmlDocsStore.AddMethod(m114, new MethodXmlDocs(docs114_summary, docs114_returns, new Dictionary<string, string>{
            ["millis"] = "The milliseconds.", 
        }));
        // TimeSpanFunctions.Parse takes one String. DateTimeFunctions.Parse takes a context plus
        // three strings. The two share a method name but are separate keys because the declaring
        // types differ.
        XmlDocsMethodDescriptor m115 = new XmlDocsMethodDescriptor("Scriban.Functions.TimeSpanFunctions", "Parse", new[] { "System.String" });
        System.String docs115_returns = "A timespan object parsed from timespan";
        System.String docs115_summary = "Parses the specified input string into a timespan object.";
        XmlDocsStore.AddMethod(m115, new MethodXmlDocs(docs115_summary, docs115_returns, new Dictionary<string, string>{
            ["text"] = "A timespan text", 
        }));
    }
}
