/*
 * Turns a text rule such as "2-5", "end-1", "odd2(all)" or "randomall(1,3,5)" into the zero-based
 * indices it selects from a collection of a given size. The public entry point hands straight to
 * Parse, which answers the trivial cases itself: an exact end or last with the upper bound
 * reached, an empty collection, and the bare words random, odd and even. For anything else,
 * GeneratePoliz rewrites the rule into reverse Polish order with a shunting-yard pass, and Parse
 * evaluates that list with two stacks. Indices past the end are dropped or clipped, and the result
 * has no repeats. Syntax errors from GeneratePoliz keep their own message, while evaluation errors
 * are logged and replaced.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Security.Principal;
using System.Windows.Forms;
using CyneRex.InterfacesLibrary.ProjectModel;
using System.Text;
using CyneRex.InterfacesLibrary.ProjectModel.Enums;
using System.Security;
using CyneRex.InterfacesLibrary.ProjectModel.Collections;
using NLog;


namespace Global
{
    /// <summary>
    /// Holds no instance state; each call builds its own stacks and Random, so calls do not affect
    /// one another.
    /// </summary>
    public class ElementsFromCollection
    {
        /// <summary>
        /// Used only by Parse's catch block, at debug level.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These keywords are compared after Parse lowercases the path, so "END" or "Last" match
        /// too.
        /// </summary>
        private const string STR_ALL = "all";
        private const string STR_END = "end";
        private const string STR_LAST = "last";

        /// <summary>
        /// Возвращает номера элементов коллекции по правилу
        /// </summary>
        /// <param name="elementsInCollection">Количество элементов в коллекции</param>
        /// <param name="path">Правило для поиска</param>
        /// <param name="upperBoundAchieved">Если <see langword="true"/>, path = "end" или path = "last" вернет верхнюю границу коллекции</param>
        /// <example>
        /// elementsInCollection = 0
        /// path = "end"
        /// result = new int[] {0}
        /// 
        /// elementsInCollection = 5
        /// path = "random3"
        /// result = new int[] {4, 2, 1}
        /// 
        /// elementsInCollection = 10
        /// path = "odd"
        /// result = new int[] {1}
        /// 
        /// elementsInCollection = 10
        /// path = "odd1(1,3,5)"
        /// result = new int[] {1}
        /// 
        /// elementsInCollection = 10
        /// path = "oddall(1,3,5)"
        /// result = new int[] {1, 3, 5}
        /// </example>
        public static int[] NumbersOfElementCollection(int elementsInCollection, string path, bool upperBoundAchieved = false)
        {
            
            // The result and any exception are exactly Parse's.
            return Parse(elementsInCollection, path, upperBoundAchieved);
        }

        /// <summary>
        /// Преобразует RPN нотации вид алгоритмом Дикстры
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static List<string> GeneratePoliz(string path)
        {
            // Function names that take an optional count and an optional bracketed argument. The
            // "all" forms are listed separately because a run of letters is read as one word, so
            // "randomall" is never seen as "random" followed by "all".
            var operations = new[] { "random", "odd", "even", "randomall", "oddall", "evenall" };

            // '-' builds a range and binds tighter than the union signs ',' and ';', which behave
            // the same. Operators of equal rank are popped before a new one is pushed, so both
            // kinds associate to the left.
            var diapasonOperation = new[] { "-" };
            var unionOperations = new[] { ",", ";" };

            Stack<string> operationsStack = new Stack<string>();
            // Output in reverse Polish order: operands go here directly, while operators and
            // function names wait on operationsStack.
            List<string> poliz = new List<string>();

            StringBuilder element = new StringBuilder();

            int index = 0;
            // Reading path[0] before the loop means an empty path throws IndexOutOfRangeException
            // here; Parse calls this method outside its try block, so the caller gets that
            // exception as is.
            var currentPosition = path[index];

            while (index < path.Length)
            {
                currentPosition = path[index];

                // Если считанный символ — пробел, пропускаем его
                if (currentPosition == ' ')
                {
                    index++;
                    continue;
                }

                #region Обработка элемента строки

                // Если считанный символ — буква (looks like alpha numeric operation)
                if (char.IsLetter(currentPosition))
                {
                    // Читаем, пока не встретится оператор или цифра
                    while (char.IsLetter(currentPosition))
                    {
                        // Добавляем его в выходную строку
                        element.Append(currentPosition);

                        index++;

                        if (index >= path.Length)
                        {
                            break;
                        }

                        currentPosition = path[index];
                    }

                    // A word that is not a function name, such as "all", "end", "last" or an
                    // unknown word, goes to the output as an operand; an unknown word only fails
                    // later, when Parse runs int.Parse on it.
                    var op = element.ToString();
                    element.Clear();

                    if (diapasonOperation.Contains(op))
                    {
                        operationsStack.Push(op);
                        continue;
                    }

                    // A function word keeps the digits that follow it as its count, so
                    // "random3(...)" becomes the single token "random3", which Parse later splits
                    // into name and count. The token waits on the stack until its closing bracket
                    // or the end of input releases it.
                    if (operations.Contains(op))
                    {
                        element.Append(op);

                        if (char.IsDigit(currentPosition))
                        {
                            while (char.IsDigit(currentPosition))
                            {
                                element.Append(currentPosition);

                                index++;

                                if (index >= path.Length)
                                {
                                    break;
                                }

                                currentPosition = path[index];
                            }
                        }

                        op = element.ToString();
                        element.Clear();

                        operationsStack.Push(op);
                        continue;
                    }

                    // В случае, когда считанный символ буква, добавить его не получится
                    // Добавляем до следующего этика
                    poliz.Add(op);

                    continue;
                }

                // Если считанный символ — цифра, считываем всё число
                if (char.IsDigit(currentPosition))
                {
                    // Пока считанный символ — цифра
                    while (char.IsDigit(currentPosition))
                    {
                        // Добавляем его в выходную строку
                        element.Append(currentPosition);

                        index++;

                        if (index >= path.Length)
                        {
                            break;
                        }

                        currentPosition = path[index];
                    }

                    // Numbers are read whole, so "12" is one operand; there is no negative number,
                    // because '-' is always taken as the range operator.
                    var op = element.ToString();
                    element.Clear();

                    // Добавляем число в поли
                    poliz.Add(op);

                    continue;
                }

                // Если символ в строке открывающая скобка, записываем её в стэк
                if (currentPosition == '(')
                {
                    // An opening bracket only marks where the matching ')' stops unwinding the
                    // stack.
                    operationsStack.Push("(");
                    index++;
                    continue;
                }
                
                // Если символ в строке закрывающая скобка,
                // Выталкиваем все символы из стека в выходную строку, до открывающей скобки. 
                // Открывающая скобка просто удаляется из стека, в строку не добавляется.
                if (currentPosition == ')')
                {
                    if (!operationsStack.Any())
                    {
                        throw new Exception("Parsing error (expected operator '('): " + path);
                    }

                    // Everything pushed since the matching '(' moves to the output; running out of
                    // stack first means there was no '(' and raises a parsing error.
                    var op = operationsStack.Pop();

                    while (!op.Equals("("))
                    {
                        // Грузим операторы, пока не достигнем открывающей скобки 
                        poliz.Add(op);

                        if (!operationsStack.Any())
                        {
                            throw new Exception("Parsing error (expected operator '(')" + path);
                        }

                        op = operationsStack.Pop();
                    }

                    // после загрузки пробуем получить оператор
                    op = operationsStack.Peek();
                    // With the '(' gone, a function name directly below it moves to the output
                    // after its argument, so "oddall(1,3,5)" becomes 1 3 , 5 , oddall. When
                    // nothing is left below the bracket, as in a bare "(1-3)", the Peek above
                    // throws InvalidOperationException, which also reaches the caller unwrapped.
                    if (operations.Any(v => op.StartsWith(v)))
                    {
                        poliz.Add(op);
                        operationsStack.Pop();
                    }
                    
                    index++;
                    continue;
                }

                #endregion

                // Если символ является операцией
                if (diapasonOperation.Contains(currentPosition.ToString()))
                {
                    // До тех пор, пока верхний элемент стека О не станет операцией с меньшим приоритетом,
                    // выталкиваем элементы из стека в выходную строку
                    while (operationsStack.Any()
                        && diapasonOperation.Contains(operationsStack.Peek()))
                    {
                        poliz.Add(operationsStack.Pop());
                    }

                    operationsStack.Push(currentPosition.ToString());

                    index++;

                    continue;
                }

                // Если символ является операцией
                if (unionOperations.Contains(currentPosition.ToString()))
                {
                    // До тех пор, пока верхний элемент стека О не станет операцией с меньшим приоритетом,
                    // выталкиваем элементы из стека в выходную строку
                    while (operationsStack.Any()
                        && (diapasonOperation.Contains(operationsStack.Peek())
                            || unionOperations.Contains(operationsStack.Peek())))
                    {
                        poliz.Add(operationsStack.Pop());
                    }

                    operationsStack.Push(currentPosition.ToString());

                    index++;

                    continue;
                }

                // Any other character, such as '.', '+' or a tab (only the plain space is
                // skipped), stops parsing with the path in the message.
                throw new Exception("Parsing error (unexpected symbol '" + currentPosition + "'): " + path);
            }

            // Если входная строка закончилась, выталкиваем все символы из стека в выходную строку

            while (operationsStack.Any())
            {
                // Operators still waiting, including a function used without brackets such as
                // "random3", are emitted last, after all operands.
                poliz.Add(operationsStack.Pop());
            }

            return poliz;
        }
        
        /// <summary>
        /// Парсим нотацию
        /// </summary>
        /// <param name="elementsInCollection"></param>
        /// <param name="path"></param>
        /// <param name="upperBoundAchieved"></param>
        /// <returns></returns>
        private static int[] Parse(int elementsInCollection, string path, bool upperBoundAchieved = false)
        {
            // A new Random for each call, seeded from Variables.MainRandom.GetNext(); only the
            // random function uses it.
            Random rand = new Random(Variables.MainRandom.GetNext());

            // Highest valid index: 9 for ten elements, and 0 for a single element or for an empty
            // or negative count.
            int maxElements = Math.Max(0, elementsInCollection - 1);

            // Lowercasing lets keywords and function names match in any case; a null path throws
            // NullReferenceException here, before the try block.
            path = path.ToLower();

            // With upperBoundAchieved set, an exact "end" or "last" returns the count itself, one
            // past the last index: {5} for five elements. A compound rule such as "2-end" ignores
            // the flag.
            if (upperBoundAchieved)
            {
                if (path == STR_END || path == STR_LAST)
                {
                    return new[] { elementsInCollection };
                }
            }

            // For an empty collection, only "end", "last" and "0" give a result, the single index
            // 0 (new int[1] holds one zero). Every other rule gives an empty array without being
            // parsed, so even a malformed rule raises no error here.
            if (elementsInCollection == 0)
            {
                if (path == STR_END || path == STR_LAST || path == "0")
                {
                    return new int[1];
                }

                return new int[0];
            }

            // The bare words become a count of one over the whole collection; "random" turns into
            // "random1(all)", one random index.
            if (path == "random")
            {
                path = $"random1({STR_ALL})";
            }

            if (path == "odd")
            {
                path = $"odd1({STR_ALL})";
            }

            if (path == "even")
            {
                path = $"even1({STR_ALL})";
            }

            // формируем нотацию обратной полики
            var poliz = GeneratePoliz(path);

            try
            {
                // The two stacks move in step. resultStack holds each operand's selected indices.
                // signsStack holds the operand's text ("end", "7") or a tag ("range", "union",
                // "rnd", "odd", "eve"), so '-' can read its operands as words or numbers instead
                // of as index sets.
                var resultStack = new Stack<int[]>();
                var signsStack = new Stack<string>();

                for (int i = 0; i < poliz.Count; i++)
                {
                    if (poliz[i] == "-")
                    {
                        // A range looks only at the operand texts and discards their index arrays,
                        // so a number beyond the collection still serves as a bound even though on
                        // its own it selects nothing.
                        var right = signsStack.Pop();
                        var left = signsStack.Pop();

                        resultStack.Pop();
                        resultStack.Pop();

                        if (left == STR_END || left == STR_LAST)
                        {
                            if (!int.TryParse(right, out var rightValue))
                            {
                                throw new Exception($"Invalid format of the collection numbers: {left}-{right}");
                            }

                            // end-N counts back from the last index and yields a single index
                            // clamped into 0..maxElements: for ten elements "end-2" gives 7 and
                            // "end-20" gives 0. The text pushed is that number, so it can act as
                            // an operand of a later '-'.
                            rightValue = maxElements - rightValue;

                            if (rightValue < 0)
                            {
                                rightValue = 0;
                            }

                            if (rightValue > maxElements)
                            {
                                rightValue = maxElements;
                            }

                            signsStack.Push(rightValue.ToString());
                            resultStack.Push(new[] { rightValue });

                            continue;
                        }

                        if (right == STR_END || right == STR_LAST)
                        {
                            // N-end runs from N to the last index: for ten elements "3-end" gives
                            // 3..9, while "12-end" makes the count negative and yields an empty
                            // set.
                            var fromValue = int.Parse(left);
                            var toValue = maxElements;

                            signsStack.Push("range");

                            var from = Math.Min(fromValue, toValue);
                            var count = (toValue - fromValue) + 1;

                            if (maxElements - count - from + 1 < 0)
                            {
                                count += (maxElements - count - from + 1);
                            }

                            resultStack.Push(count > 0 ? Enumerable.Range(from, count).ToArray() : new int[0]);

                            continue;
                        }


                        var fromNumber = int.Parse(left);
                        var toNumber = int.Parse(right);

                        signsStack.Push("range");

                        var rangeStart = Math.Min(fromNumber, toNumber);
                        // The start is the smaller bound, but the count is right minus left plus
                        // one, so a descending range such as "5-2" gives an empty set, while "2-5"
                        // gives 2, 3, 4, 5.
                        var rangeCount = (toNumber - fromNumber) + 1;

                        // Trims a range that runs past the end: for ten elements "7-12" starts at
                        // 7 with count 6, the check gives 9 - 6 - 7 + 1 = -3, so the count becomes
                        // 3 and the result is 7, 8, 9.
                        if (maxElements - rangeCount - rangeStart + 1 < 0)
                        {
                            rangeCount += (maxElements - rangeCount - rangeStart + 1);
                        }

                        resultStack.Push(rangeCount > 0 ? Enumerable.Range(rangeStart, rangeCount).ToArray() : new int[0]);
                        continue;
                    }

                    if (poliz[i] == "," || poliz[i] == ";")
                    {
                        // A union ignores both operand texts, keeps the left indices in order and
                        // appends the right ones not already present: "3,1,3" gives 3, 1. Any
                        // index above maxElements empties the whole union rather than being
                        // dropped.
                        signsStack.Pop();
                        signsStack.Pop();

                        var right = resultStack.Pop();
                        var left = resultStack.Pop();

                        signsStack.Push("union");

                        var result = new List<int>(left);

                        foreach (var item in right)
                        {
                            if (result.Contains(item))
                            {
                                continue;
                            }

                            result.Add(item);
                        }

                        if (result.Any(s => s > maxElements))
                        {
                            resultStack.Push(new int[0]);
                        }
                        else
                        {
                            resultStack.Push(result.ToArray());
                        }
                        
                        continue;
                    }

                    if (poliz[i].StartsWith("random"))
                    {
                        // The function's pool is its bracketed argument's set; without brackets,
                        // as in a bare "random3", the stack is empty and the pool is every index
                        // 0..maxElements.
                        var current = new List<int>();
                        if (resultStack.Any())
                        {
                            signsStack.Pop();
                            current.AddRange(resultStack.Pop());
                        }
                        else
                        {
                            current.AddRange(Enumerable.Range(0, maxElements + 1));
                        }

                        var maxItems = 0;
                        // The count follows the six letters of "random": "random3" gives 3,
                        // "random" gives 1, "randomall" gives the whole pool, and "random0" gives
                        // an empty result.
                        if (!int.TryParse(poliz[i].Remove(0, 6), out maxItems))
                        {
                            maxItems = poliz[i].EndsWith(STR_ALL)
                                ? current.Count
                                : 1;
                        }

                        var result = new List<int>();

                        // Draws without replacement, removing each pick from the pool, so results
                        // never repeat and come out in random order; asking for more than the pool
                        // holds returns the whole pool shuffled.
                        for (var j = 0; j < maxItems; j++)
                        {
                            if (current.Count <= 0)
                            {
                                break;
                            }

                            var randomIndex = rand.Next(current.Count);

                            result.Add(current[randomIndex]);
                            current.RemoveAt(randomIndex);
                        }

                        signsStack.Push("rnd");
                        resultStack.Push(result.ToArray());
                        continue;
                    }

                    if (poliz[i].StartsWith("odd"))
                    {
                        var current = new List<int>();
                        if (resultStack.Any())
                        {
                            signsStack.Pop();
                            current.AddRange(resultStack.Pop());
                        }
                        else
                        {
                            current.AddRange(Enumerable.Range(0, maxElements + 1));
                        }

                        var maxItems = 0;
                        // Same count rule as random, read after the three letters of "odd".
                        if (!int.TryParse(poliz[i].Remove(0, 3), out maxItems))
                        {
                            maxItems = poliz[i].EndsWith(STR_ALL)
                                ? current.Count
                                : 1;
                        }

                        var result = new List<int>();

                        // Walks the pool in its own order and keeps odd indices until the count is
                        // reached: "odd2(2-7)" gives 3, 5, and for ten elements "odd" gives 1.
                        foreach (var index in current)
                        {
                            if (result.Count >= maxItems)
                            {
                                break;
                            }
                            if (index % 2 != 0)
                            {
                                result.Add(index);
                            }
                        }

                        signsStack.Push("odd");
                        resultStack.Push(result.ToArray());
                        continue;
                    }

                    if (poliz[i].StartsWith("even"))
                    {
                        var current = new List<int>();
                        if (resultStack.Any())
                        {
                            signsStack.Pop();
                            current.AddRange(resultStack.Pop());
                        }
                        else
                        {
                            current.AddRange(Enumerable.Range(0, maxElements + 1));
                        }

                        var maxItems = 0;
                        if (!int.TryParse(poliz[i].Remove(0, 4), out maxItems))
                        {
                            maxItems = poliz[i].EndsWith(STR_ALL)
                                ? current.Count
                                : 1;
                        }

                        var result = new List<int>();

                        // Index 0 counts as even, so for ten elements "even" gives 0, and
                        // "evenall(1-4)" gives 2, 4.
                        foreach (var index in current)
                        {
                            if (result.Count >= maxItems)
                            {
                                break;
                            }
                            if (index % 2 == 0)
                            {
                                result.Add(index);
                            }
                        }

                        signsStack.Push("eve");
                        resultStack.Push(result.ToArray());
                        continue;
                    }

                    // "all" as an operand stands for every index 0..maxElements.
                    if (poliz[i] == STR_ALL)
                    {
                        resultStack.Push(elementsInCollection > 0 ? Enumerable.Range(0, maxElements + 1).ToArray() : new int[0]);
                        signsStack.Push(poliz[i]);
                        continue;
                    }

                    // As plain operands, end and last select the single last index, 9 for ten
                    // elements.
                    if (poliz[i] == STR_END || poliz[i] == STR_LAST)
                    {
                        resultStack.Push(elementsInCollection > 0 ? new[] { maxElements } : new int[0]);
                        signsStack.Push(poliz[i]);
                        continue;
                    }

                    // Any other token must be a whole number; one above maxElements selects
                    // nothing. A word that is neither a keyword nor a number, such as "foo", fails
                    // in int.Parse and is reported through the catch below.
                    var value = int.Parse(poliz[i]);
                    resultStack.Push(value <= maxElements ? new[] { value } : new int[0]);
                    signsStack.Push(poliz[i]);
                }

                // Only the top of the stack is returned: "1 2" leaves {1} below and returns just
                // {2}, and a path of only spaces leaves the stack empty and is reported as an
                // invalid format.
                var resultArray = resultStack.Pop();

                return resultArray.Distinct().ToArray();
            }
            catch (Exception ex)
            {
                // Evaluation failures, such as a stack underflow from a misplaced operator or a
                // failed int.Parse, end here. The original exception is only logged at debug
                // level, and the caller gets a plain Exception naming the count and the lowercased
                // path.
                var message = $"Invalid format of the collection numbers. ElementsInCollection: {elementsInCollection}. Path: {path}";

                Log.DebugException($"ElementsFromCollection -> Parse {Environment.NewLine}{message}", ex);

                throw new Exception(message);
            }
        }
    }
}
