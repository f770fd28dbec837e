/* Stand-in for the old "tidy.dll" that src/HTMLParser/Module.cs imports.
 * Debian's libtidy (Tidy 5.6) dropped the per-tag and per-attribute helpers
 * for tidyNodeGetId and tidyAttrGetById: the ones the parser calls are here,
 * each a line over those. Linked with -ltidy, so every other import of
 * Module resolves in libtidy itself. The build makes it libtidy.dll.so. */
#include <tidy/tidy.h>

#define NODE_IS(TAG) Bool tidyNodeIs##TAG(TidyNode tnod) { return tidyNodeGetId(tnod) == TidyTag_##TAG; }
#define ATTR_GET(ATTR) TidyAttr tidyAttrGet##ATTR(TidyNode tnod) { return tidyAttrGetById(tnod, TidyAttr_##ATTR); }

NODE_IS(A) NODE_IS(AREA) NODE_IS(B) NODE_IS(BASE) NODE_IS(FORM) NODE_IS(H1) NODE_IS(H2) NODE_IS(H3) NODE_IS(H4)
NODE_IS(IMG) NODE_IS(INPUT) NODE_IS(LINK) NODE_IS(META) NODE_IS(NOSCRIPT) NODE_IS(OPTION) NODE_IS(SCRIPT)
NODE_IS(STRONG) NODE_IS(STYLE) NODE_IS(TITLE)

ATTR_GET(ACTION) ATTR_GET(BACKGROUND) ATTR_GET(CONTENT) ATTR_GET(HREF) ATTR_GET(HTTP_EQUIV) ATTR_GET(NAME)
ATTR_GET(REL) ATTR_GET(SRC) ATTR_GET(STYLE) ATTR_GET(TYPE)
