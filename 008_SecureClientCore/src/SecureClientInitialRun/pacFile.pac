<?xml version="1.0" encoding="utf-8"?>
<!-- The addresses the launcher tries, in order, when the update service can't be reached directly:
     the first that answers means no proxy is needed. -->
<addresses>
  <url>http://127.0.0.1:8731/</url>
</addresses>
