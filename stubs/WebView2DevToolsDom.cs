// Stand-in for WebView2.DevTools.Dom, which no registry here serves: elements over an HtmlAgilityPack node.
// It runs no script: a function's answer is the element's text.
using HtmlAgilityPack;
using System.Linq;
using System.Threading.Tasks;

namespace WebView2.DevTools.Dom
{
    public class Element
    {
        public readonly HtmlNode Node;

        public Element(HtmlNode node)
        {
            Node = node;
        }

        public Task<HtmlElement[]> XPathAsync(string path)
        {
            HtmlNodeCollection nodes = string.IsNullOrEmpty(path) ? null : Node.SelectNodes(path);
            return Task.FromResult(nodes == null ? new HtmlElement[0] : nodes.Select(n => new HtmlElement(n)).ToArray());
        }

        /// <summary>
        /// Only a string T works here, since any other type fails the cast; the real library
        /// converts the script's result to T.
        /// </summary>
        public Task<T> EvaluateFunctionAsync<T>(string script, params object[] args)
        {
            return Task.FromResult((T)(object)HtmlEntity.DeEntitize(Node.InnerText).Trim());
        }

        public Task EvaluateFunctionAsync(string script, params object[] args)
        {
            return Task.CompletedTask;
        }

        public Task<string> GetAttributeAsync(string name)
        {
            return Task.FromResult(HtmlEntity.DeEntitize(Node.GetAttributeValue(name, null)));
        }
    }

    public class HtmlElement : Element
    {
        public HtmlElement(HtmlNode node) : base(node)
        {
        }
    }
}
