/*
 * Wraps parsed PDF objects in typed views. The base class holds the PdfObject and reaches the
 * parser through it. PdfOutlineNode builds the document outline as a tree by following each
 * entry's /First child and /Next sibling links. Its TargetPage turns an entry's /Dest, or the /D
 * of its /A action, into one of the parser's pages, either by matching the page object or by
 * looking a named destination up in a /Names array.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace C1.WPF.ReportViewer
{
    internal abstract class PdfObjectWrapper
    {
        /// <summary>
        /// Null until PdfObject is set.
        /// </summary>
        public PdfParser Parser
        {
            get
            {
                if (this.PdfObject != null)
                    return this.PdfObject.Parser;
                else
                    return null;
            }
        }

        internal PdfObject PdfObject
        {
            get;
            set;
        }

        protected PdfObjectWrapper()
        {
        }
    }

    internal class PdfOutlineNode : PdfObjectWrapper
    {
        private List<PdfOutlineNode> _children;
        /// <summary>
        /// Builds the children first: the /First child adds itself and its /Next siblings to
        /// _children. The node then adds itself to list and recurses for its own /Next, so siblings
        /// land in link order. Each sibling adds one level of recursion, so a long chain means a
        /// deep call stack.
        /// </summary>
        internal PdfOutlineNode(PdfParser parser, List<PdfOutlineNode> list, int idFirst)
        {
            this.PdfObject = parser.Objects[idFirst];
            _children = new List<PdfOutlineNode>();

            var first = this.PdfObject.GetPdfObject("/First");
            if (first != null)
                new PdfOutlineNode(parser, _children, first.ID);

            list.Add(this);

            var next = this.PdfObject.GetPdfObject("/Next");
            if (next != null)
                new PdfOutlineNode(parser, list, next.ID);
        }

        public string Title 
        { 
            get 
            {
                if (this.PdfObject != null)
                {
                    var t = PdfObject.Dereference(this.PdfObject.GetValue("/Title"));
                    var s = t is byte[] ? PdfEncoding.GetString((byte[])t) : t as string;
                    return PdfParser.UnquoteString(s);
                }
                return null;
            } 
        }
        /// <summary>
        /// Tries, in order, a /Dest array led by a page object, a /Dest byte string naming a
        /// destination, and then the same two forms under /D of the /A action. It returns null when
        /// none applies.
        /// </summary>
        public PdfPage TargetPage
        {
            get
            {
                var target = this.PdfObject.GetValue("/Dest");

                var arr = target as List<object>;
                if (arr != null && arr.Count > 0 && arr[0] is PdfObject)
                    return GetPage((PdfObject)arr[0]);
                if (target is byte[])
                    return GetPage(PdfEncoding.GetString((byte[])target));

                var a = this.PdfObject.GetValue("/A") as PdfObject;
                if (a != null)
                {
                    target = a.GetValue("/D");
                    arr = target as List<object>;
                    if (arr != null && arr.Count>0)
                        return GetPage(arr[0] as PdfObject);
                    if (target is byte[])
                        return GetPage(PdfEncoding.GetString((byte[])target));
                }
                return null;
            }
        }
        /// <summary>
        /// Compares page objects with object.Equals, so the match is on the PdfObject instance the
        /// page wraps.
        /// </summary>
        private PdfPage GetPage(PdfObject obj)
        {
            foreach (var pg in this.Parser.Pages)
                if (object.Equals(pg.PdfObject, obj))
                    return pg;
            return null;
        }
        /// <summary>
        /// Scans every object for a /Names array of alternating key and value entries. The first
        /// key equal to name decides the result, even when its value yields no page.
        /// </summary>
        private PdfPage GetPage(string name)
        {
            foreach (var obj in this.Parser.Objects.Values)
            {
                if (obj.Dictionary != null)
                {
                    object p;
                    if (obj.Dictionary.TryGetValue("/Names", out p))
                    {
                        var list = p as List<object>;
                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i += 2)
                            {
                                var key = PdfEncoding.GetString(list[i] as byte[]);
                                if (key.Equals(name))
                                {
                                    // The destination array may stand in the name tree itself.
                                    var dest = PdfObject.AsList(list[i + 1]);
                                    if (dest != null && dest.Count > 0)
                                        return GetPage(dest[0] as PdfObject);
                                    // A value that is a dictionary rather than an array keeps the
                                    // destination array under /D.
                                    var destDictionary = list[i + 1] as PdfObject;
                                    if (destDictionary != null)
                                    {
                                        var destArray = destDictionary.GetValue("/D") as List<object>;
                                        if (destArray != null && destArray.Count > 0)
                                            return GetPage(destArray[0] as PdfObject);
                                    }
                                    return null;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        public List<PdfOutlineNode> Children
        {
            get
            {
                return _children;
            }
        }
    }
}
