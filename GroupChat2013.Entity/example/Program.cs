using System;
using System.IO;
using GroupChat2013.Entity;
using Newtonsoft.Json;

// Reads a message from the JSON file named on the command line and shows its font and colour.
class Program
{
    static void Main(string[] args)
    {
        var message = JsonConvert.DeserializeObject<MessageContent>(File.ReadAllText(args[0]));
        using (var font = message.Font)
        {
            Console.WriteLine("{0}: {1}", message.FromName, message.Content);
            Console.WriteLine("font: {0} {1}pt {2}", font.Name, font.Size, font.Style);
            Console.WriteLine("colour: #{0:X8}", message.Color.ToArgb());
        }
    }
}
